// Stand-in host: reads and writes the plain XML model file.
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Syrofen.Domain.Collections;
using Syrofen.Support.Support;

namespace Syrofen.Domain
{
    /// <summary>
    /// The model file: alternatives (type, label, system-record values), scenarios (label, the id
    /// of each of their alternatives), then pipes (label, unified length, per-alternative
    /// values), support elements (values and collection rows) and selection sets (member ids).
    /// </summary>
    public class ModelFile
    {
        private const string LengthFieldName = "IdahoPipeLengthResults_PipeUnifiedLength";
        private readonly DomainDataSet m_domainDataSet;

        public ModelFile(DomainDataSet aDomainDataSet)
        {
            m_domainDataSet = aDomainDataSet;
        }

        public void Read(string aFileName)
        {
            XmlDocument document = new XmlDocument();
            document.Load(aFileName);
            List<KeyValuePair<int, string>> lengths = new List<KeyValuePair<int, string>>();
            foreach (XmlElement element in document.DocumentElement.SelectNodes("*"))
            {
                int id = int.Parse(element.GetAttribute("id"), CultureInfo.InvariantCulture);
                string label = element.GetAttribute("label");
                ModelingElementType type = (ModelingElementType)System.Enum.Parse(typeof(ModelingElementType), element.Name);
                if (type == ModelingElementType.Alternative)
                {
                    m_domainDataSet.AddAlternative(element.GetAttribute("type"), id, label);
                }
                else
                {
                    m_domainDataSet.AddElement(type, id, label);
                }
                if (element.HasAttribute("length"))
                {
                    lengths.Add(new KeyValuePair<int, string>(id, element.GetAttribute("length")));
                }
                if (element.HasAttribute("members"))
                {
                    foreach (string member in element.GetAttribute("members").Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                    {
                        m_domainDataSet.SelectionSetElementIDs(id).Add(int.Parse(member, CultureInfo.InvariantCulture));
                    }
                }
                foreach (XmlElement alternative in element.SelectNodes("AlternativeRef"))
                {
                    m_domainDataSet.ScenarioOf(id).SetAlternativeID(alternative.GetAttribute("type"), int.Parse(alternative.GetAttribute("id"), CultureInfo.InvariantCulture));
                }
                ReadValues(element, id);
                XmlNodeList rows = element.SelectNodes("Row");
                if (rows.Count > 0)
                {
                    CollectionRows collection = new CollectionRows();
                    foreach (XmlElement row in rows)
                    {
                        Dictionary<string, object> values = new Dictionary<string, object>();
                        foreach (XmlElement value in row.SelectNodes("Value"))
                        {
                            values[value.GetAttribute("field")] = m_domainDataSet.FieldTypeNamed(value.GetAttribute("field")).Convert(value.InnerText);
                        }
                        collection.Add(values);
                    }
                    m_domainDataSet.FieldTypeNamed(element.GetAttribute("collection")).SetValue(0, id, collection);
                }
            }
            FieldType length = m_domainDataSet.FieldTypeNamed(LengthFieldName);
            foreach (int scenarioID in m_domainDataSet.ElementIDs(ModelingElementType.Scenario))
            {
                foreach (KeyValuePair<int, string> pipeLength in lengths)
                {
                    length.SetValue(scenarioID, pipeLength.Key, double.Parse(pipeLength.Value, CultureInfo.InvariantCulture));
                }
            }
            m_domainDataSet.ActiveScenarioID = int.Parse(document.DocumentElement.GetAttribute("activeScenario"), CultureInfo.InvariantCulture);
        }

        private void ReadValues(XmlElement aElement, int aId)
        {
            foreach (XmlElement value in aElement.SelectNodes("Value"))
            {
                int context = value.HasAttribute("context") ? int.Parse(value.GetAttribute("context"), CultureInfo.InvariantCulture) : 0;
                m_domainDataSet.FieldTypeNamed(value.GetAttribute("field")).SetValue(context, aId, value.InnerText);
            }
        }

        public void Write(string aFileName)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("Model");
            root.SetAttribute("activeScenario", m_domainDataSet.ActiveScenarioID.ToString(CultureInfo.InvariantCulture));
            document.AppendChild(root);
            HmIDCollection scenarios = m_domainDataSet.ElementIDs(ModelingElementType.Scenario);
            FieldType length = m_domainDataSet.FieldTypeNamed(LengthFieldName);
            List<ModelingElementType> order = new List<ModelingElementType> { ModelingElementType.Alternative, ModelingElementType.Scenario };
            HmIDCollection all = m_domainDataSet.ElementIDs(ModelingElementType.ModelingElement);
            all.Sort((a, b) => Rank(order, a) != Rank(order, b) ? Rank(order, a).CompareTo(Rank(order, b)) : a.CompareTo(b));
            foreach (int id in all)
            {
                ModelingElementType type = m_domainDataSet.ModelingElementType(id);
                XmlElement element = document.CreateElement(type.ToString());
                element.SetAttribute("id", id.ToString(CultureInfo.InvariantCulture));
                root.AppendChild(element);
                if (type == ModelingElementType.Alternative)
                {
                    element.SetAttribute("type", m_domainDataSet.AlternativeTypeName(id));
                }
                if (type == ModelingElementType.IdahoPipe && scenarios.Count > 0)
                {
                    element.SetAttribute("length", FieldType.ToText(length.GetValue(scenarios[0], id)));
                }
                if (type == ModelingElementType.Scenario)
                {
                    foreach (KeyValuePair<string, int> alternative in m_domainDataSet.ScenarioOf(id).AlternativeIDs())
                    {
                        XmlElement reference = document.CreateElement("AlternativeRef");
                        reference.SetAttribute("type", alternative.Key);
                        reference.SetAttribute("id", alternative.Value.ToString(CultureInfo.InvariantCulture));
                        element.AppendChild(reference);
                    }
                }
            }
            foreach (FieldType fieldType in m_domainDataSet.FieldTypes())
            {
                if (fieldType.Kind == FieldKind.Result || fieldType.Kind == FieldKind.CollectionItem)
                {
                    continue;
                }
                foreach (KeyValuePair<long, object> stored in fieldType.StoredValues())
                {
                    int id = FieldType.IdOf(stored.Key);
                    XmlElement element = (XmlElement)root.SelectSingleNode("*[@id='" + id + "']");
                    if (element == null)
                    {
                        continue;
                    }
                    if (fieldType.Name == "Label")
                    {
                        element.SetAttribute("label", (string)stored.Value);
                    }
                    else if (fieldType.Name == "SelectionSetElementIDs")
                    {
                        element.SetAttribute("members", string.Join(" ", (HmIDCollection)stored.Value));
                    }
                    else if (stored.Value is CollectionRows)
                    {
                        element.SetAttribute("collection", fieldType.Name);
                        foreach (Dictionary<string, object> values in (CollectionRows)stored.Value)
                        {
                            XmlElement row = document.CreateElement("Row");
                            element.AppendChild(row);
                            foreach (KeyValuePair<string, object> value in values)
                            {
                                AppendValue(row, value.Key, 0, value.Value);
                            }
                        }
                    }
                    else
                    {
                        AppendValue(element, fieldType.Name, FieldType.ContextOf(stored.Key), stored.Value);
                    }
                }
            }
            document.Save(aFileName);
        }

        private static void AppendValue(XmlElement aParent, string aFieldName, int aContext, object aValue)
        {
            XmlElement value = aParent.OwnerDocument.CreateElement("Value");
            value.SetAttribute("field", aFieldName);
            if (aContext != 0)
            {
                value.SetAttribute("context", aContext.ToString(CultureInfo.InvariantCulture));
            }
            value.InnerText = FieldType.ToText(aValue);
            aParent.AppendChild(value);
        }

        private int Rank(List<ModelingElementType> aOrder, int aId)
        {
            int index = aOrder.IndexOf(m_domainDataSet.ModelingElementType(aId));
            return index < 0 ? aOrder.Count : index;
        }
    }
}
