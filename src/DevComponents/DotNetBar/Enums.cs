/*
 * Named choices for the bar visual style, the hyperlink underline and the Office 2007 color
 * scheme.
 */
namespace DevComponents.DotNetBar
{
    public enum eDotNetBarStyle
    {
        Office2003,
        Office2007,
        Office2010
    }

    public enum eHyperlinkUnderlineStyle
    {
        None,
        SolidLine,
        DashedLine
    }
}

namespace DevComponents.DotNetBar.Rendering
{
    public enum eOffice2007ColorScheme
    {
        Blue,
        Black,
        Silver,
        VistaGlass
    }
}
