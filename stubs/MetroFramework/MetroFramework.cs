// Stand-in for MetroFramework (its look is not served by any registry): plain Windows Forms
// subclasses holding only the members that the program's forms set. They draw as ordinary controls.
using System.Windows.Forms;

namespace MetroFramework
{
    public enum MetroColorStyle { Default, Black, White, Silver, Blue, Green, Lime, Teal, Orange, Brown, Pink, Magenta, Purple, Red, Yellow }
    public enum MetroComboBoxSize { Small, Medium, Tall }
    public enum MetroLabelSize { Small, Medium, Tall }
    public enum MetroLabelWeight { Light, Regular, Bold }
}

namespace MetroFramework.Forms
{
    public enum MetroFormBorderStyle { None, FixedSingle }
    public enum MetroFormShadowType { None, Flat, DropShadow, SystemShadow, AeroShadow, Default }

    /// <summary>
    /// BorderStyle and ShadowType are only stored here and change nothing on screen, whereas
    /// MetroForm draws its own border and shadow from them; the controls' Style, FontSize and
    /// UseCustom properties are likewise kept without effect.
    /// </summary>
    public class MetroForm : Form
    {
        public new MetroFormBorderStyle BorderStyle { get; set; }
        public MetroFormShadowType ShadowType { get; set; }
    }
}

namespace MetroFramework.Controls
{
    public class MetroButton : Button
    {
        public bool UseCustomBackColor { get; set; }
        public bool UseCustomForeColor { get; set; }
        public bool UseSelectable { get; set; }
    }

    public class MetroLabel : Label
    {
        public MetroLabelSize FontSize { get; set; }
        public MetroLabelWeight FontWeight { get; set; }
        public bool UseCustomBackColor { get; set; }
        public bool UseCustomForeColor { get; set; }
    }

    public class MetroComboBox : ComboBox
    {
        public MetroComboBoxSize FontSize { get; set; }
        public MetroColorStyle Style { get; set; }
        public bool UseSelectable { get; set; }

        public MetroComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }
    }

    public class MetroCheckBox : CheckBox
    {
        public MetroColorStyle Style { get; set; }
        public bool UseSelectable { get; set; }
    }

    public class MetroPanel : Panel
    {
        public bool UseCustomBackColor { get; set; }
        public bool HorizontalScrollbarBarColor { get; set; }
        public bool HorizontalScrollbarHighlightOnWheel { get; set; }
        public int HorizontalScrollbarSize { get; set; }
        public bool VerticalScrollbarBarColor { get; set; }
        public bool VerticalScrollbarHighlightOnWheel { get; set; }
        public int VerticalScrollbarSize { get; set; }
    }
}
