/*
 * Inspector references for one row of the too-many-tables window: type label, stakes label and
 * close button.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableToCloseComponent : MonoBehaviour
{
    public Text GameType;
    public Text Stakes;
    public Button CloseTableButton;
}
