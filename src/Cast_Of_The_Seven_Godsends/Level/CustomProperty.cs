using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// A named value the level editor attaches to the level or to an item.
    /// value holds a bool, a Vector2, a Color, a string, or (type "Item") the named Item.
    /// </summary>
    public class CustomProperty
    {
        public string name;
        public string type;
        public object value;
    }

    /// <summary>
    /// The custom properties of the level or of an item, read from the level file:
    /// &lt;Property Name="..." Type="bool|Vector2|Color|string|Item"&gt;&lt;boolean&gt;true&lt;/boolean&gt;&lt;/Property&gt;
    /// </summary>
    public class SerializableDictionary : Dictionary<string, CustomProperty>, IXmlSerializable
    {
        #region Read from the level file

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            XElement properties = (XElement)XNode.ReadFrom(reader);

            foreach (XElement p in properties.Elements("Property"))
            {
                CustomProperty cp = new CustomProperty();
                cp.name = (string)p.Attribute("Name");
                cp.type = (string)p.Attribute("Type");
                XElement v = p.Elements().FirstOrDefault();

                switch (cp.type)
                {
                    case "bool":
                        cp.value = v != null && XmlConvert.ToBoolean(v.Value);
                        break;
                    case "Vector2":
                        cp.value = new Vector2(XmlConvert.ToSingle(v.Element("X").Value), XmlConvert.ToSingle(v.Element("Y").Value));
                        break;
                    case "Color":
                        cp.value = new Color(XmlConvert.ToByte(v.Element("R").Value), XmlConvert.ToByte(v.Element("G").Value),
                            XmlConvert.ToByte(v.Element("B").Value), XmlConvert.ToByte(v.Element("A").Value));
                        break;
                    default:
                        // string, or the name of an Item (see RestoreItemAssociations)
                        cp.value = v == null ? "" : v.Value;
                        break;
                }

                this[cp.name] = cp;
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // the game only reads level files
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Item properties are stored by item name: swap each name for the item it names.
        /// </summary>
        public void RestoreItemAssociations(Level level)
        {
            foreach (CustomProperty cp in Values)
            {
                if (cp.type == "Item" && cp.value is string)
                    cp.value = level.getItemByName((string)cp.value);
            }
        }
    }
}
