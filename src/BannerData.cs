/*
 * Fills a banner's display fields from an XML element with optional title, description, image,
 * timer and button children. A field keeps its current value when its element or attribute is
 * absent, so the color defaults survive and a second call overwrites only what the new XML
 * supplies.
 */
using System.Xml.Linq;

public class BannerData
{
    public string Title;
    public string Description;
    public string ImageUrl;
    public bool TimerVisible;
    public string TimerColor = "white";
    public string ButtonLabel;
    public string ButtonColor = "yellow";

    public void Deserialize(XElement root)
    {
        var title = root.Element("title");

        if (title != null)
            Title = title.Value;

        var description = root.Element("description");

        if (description != null)
            Description = description.Value;

        var image = root.Element("image");

        if (image != null)
        {
            var src = image.Attribute("src");

            if (src != null)
                ImageUrl = src.Value;
        }

        var timer = root.Element("timer");

        if (timer != null)
        {
            var color = timer.Attribute("color");

            if (color != null)
                TimerColor = color.Value;

            // The timer element being present turns the timer on, whether or not it has a color
            // attribute.
            TimerVisible = true;
        }

        var button = root.Element("button");

        if (button != null)
        {
            var color = button.Attribute("color");

            if (color != null)
                ButtonColor = color.Value;

            // The label is the element's text content, which includes the text of any nested
            // elements.
            ButtonLabel = button.Value;
        }
    }
}
