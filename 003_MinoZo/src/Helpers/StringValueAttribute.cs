using System;

namespace Helpdesk.WebUI.Helpers
{
    /// <summary>
    /// Gives an enum member the text that stands for it outside the code (e.g. the jqGrid search operator "eq").
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
