/*
 * Pairs a display name with a list of string values.
 */
using System.Collections.Generic;

namespace IxtaLia.Helpers.Models
{
    class AttributeInfo
    {
        public List<string> attributeValue { get; set; }
        public string attributeFriendlyName { get; set; }
    }
}
