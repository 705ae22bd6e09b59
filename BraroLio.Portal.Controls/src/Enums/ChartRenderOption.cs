/*
 * Lists the ways a chart can be presented, from headless to a separate page.
 */
namespace BraroLio.Portal.Controls.Enums;

public enum ChartRenderOption
{
    Headless,
    FullScreen,
    FullScreenDialog,
    NewPage
}
