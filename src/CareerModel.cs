using System;

/// <summary>
/// Page of the career view: 0 profile, 1 collections, 2 VIP, 3 buddies.
/// </summary>
public class CareerModel : Model
{
    public int SelectedPage;

    /// <summary>
    /// Raised with the page and whether the move is animated.
    /// </summary>
    public Action<int, bool> OnPageSelect;

    /// <summary>
    /// Stores the page first, so listeners that compare against SelectedPage see the new one.
    /// </summary>
    public void SelectPage(int page, bool animate)
    {
        SelectedPage = page;

        if (OnPageSelect != null)
        {
            OnPageSelect(page, animate);
        }
    }
}
