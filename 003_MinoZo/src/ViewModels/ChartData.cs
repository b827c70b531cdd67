/*
 * Stores one chart point: a text label for the x axis and an integer y value.
 */
using System.Web;

namespace Helpdesk.WebUI.ViewModels
{
    public class ChartData
    {
        public string x_axis { get; set; }
        public int y_axis { get; set; }
    }
}
