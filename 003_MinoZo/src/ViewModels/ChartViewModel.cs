/*
 * Holds a chart's data points plus its name, legend and type; the list constructor sets only the
 * data, leaving the three strings null.
 */
using System.Collections.Generic;
using System.Web;

namespace Helpdesk.WebUI.ViewModels
{
    public class ChartViewModel
    {
        public List<ChartData> data { get; set; }
        public string chartName { get; set; }
        public string legendName { get; set; }
        public string chartType { get; set; }

        public ChartViewModel()
        {

        }

        public ChartViewModel(List<ChartData> theData)
        {
            this.data = theData;
        }
    }
}
