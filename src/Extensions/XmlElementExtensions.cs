using System;
using System.Linq;
using System.Xml;

namespace DatabaseAssessmentTool.Extensions {
    /// <summary>
    /// Extension methods on XmlElement, since XmlElement doesn't have AppendChild(XmlElement item)
    /// AppendChild traverses to the root node of the document to get the document object and calls
    /// doc.AppendChild(XmlNode item) which calls item.ChangeOwnerDocument(this).  ChangeOwnerDocument 
    /// calls NodeType.Element, which calls XmlElement.ChangeOwnerDocument and sets the created element
    /// instance's internal document owner to the correct value.  
    /// </summary>
    public static class XmlElementExtensions {

        /// <summary>
        /// Create and append a child element
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        /// <returns>The appended child</returns>
        public static XmlElement AppendElement(this XmlElement parent, string name) {
            // Created by the parent's own document, so it can be appended without an import.
            XmlElement item = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(item);
            return item;
        }

        public static XmlElement AppendElement(this XmlDocument doc, string name) {
            XmlElement item = doc.CreateElement(name);
            // An XmlDocument allows only one document element, so a second call throws.
            doc.AppendChild(item);
            return item;
        }

        /// <summary>
        /// Create and append a child attribute
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns>The appended attribute</returns>
        public static XmlAttribute AppendAttribute(this XmlElement parent, string name, string value) {
            // The attribute is created by the owner document so it can be appended to this
            // element.
            XmlAttribute item = parent.OwnerDocument.CreateAttribute(name);
            item.Value = value;
            // If an attribute with this name already exists, Append replaces it.
            parent.Attributes.Append(item);     // Add to existing attribute collection
            return item;
        }


        /// <summary>
        /// Cleanly get the value of an attribute, return an empty string if it isn't there
        /// </summary>
        /// <param name="node"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetAttributeString(this XmlElement node, string name){
            string val = string.Empty;
            // An empty string stands for both a missing attribute and an empty one.
            if (node.Attributes[name] != null)
                val = node.Attributes[name].Value;
            return val;
        }

        /// <summary>
        /// Cleanly get the value of an attribute, return 0 if it isn't there
        /// </summary>
        /// <param name="node"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int GetAttributeInt(this XmlElement node, string name) {
            int val = 0;
            try {
                // Missing or non-numeric values return 0. A value outside the int range throws
                // OverflowException, which is not caught here.
                val = int.Parse(node.GetAttributeString(name));
            } catch (FormatException) { }
            return val;
        }

        public static DateTime GetAttributeDate(this XmlElement node, string name) {
            DateTime val = DateTime.MinValue;
            try {
                // Parsing uses the current culture. Missing or unparseable values return
                // DateTime.MinValue.
                val = DateTime.Parse(node.GetAttributeString(name));
            } catch (FormatException) { }
            return val;
        }
    }


}
