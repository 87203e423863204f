/// <summary>
/// Chooses the AlertPop holder: centered text, wrapped text in a vertical scroll, or free scroll.
/// </summary>
public enum AlertType
{
    NoScroll,
    VerticalScroll,
    FreeScroll
}
