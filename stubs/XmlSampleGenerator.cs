// Stand-in for the outside class Microsoft.Xml.XMLGen.XmlSampleGenerator, which no package registry
// serves. Written from its one caller, XsdToClassGenerator.ConvertXsdToXml: it compiles the schema it is
// given and writes one sample document of the named global element, with only the members that caller uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;

namespace Microsoft.Xml.XMLGen {

    public class XmlSampleGenerator {
        private XmlSchemaSet SchemaSet;
        private XmlQualifiedName RootElement;
        private List<XmlSchemaType> TypesInProgress = new List<XmlSchemaType>();

        /// <summary>
        /// Messages raised while compiling the schema, or a message naming a root element the schema lacks.
        /// Each new generator starts it empty.
        /// </summary>
        public static List<string> ValidationErrors { get; private set; }

        /// <summary>
        /// Compiles the schema and keeps the name of the global element to write.
        /// </summary>
        /// <param name="schema">Schema to write a sample document for</param>
        /// <param name="rootElem">Name of the schema's global element that becomes the document's root</param>
        public XmlSampleGenerator(XmlSchema schema, XmlQualifiedName rootElem) {
            try {
                ValidationErrors = new List<string>();
                this.RootElement = rootElem;
                this.SchemaSet = new XmlSchemaSet();
                this.SchemaSet.ValidationEventHandler += (sender, e) => ValidationErrors.Add(e.Message);
                this.SchemaSet.Add(schema);
                this.SchemaSet.Compile();
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Writes one sample document of the root element. Writes nothing, and records why, when the schema has no such global element.
        /// </summary>
        /// <param name="writer">Writer that receives the document</param>
        public void WriteXml(XmlWriter writer) {
            try {
                // A name given without a namespace matches a global element of that local name in any namespace.
                XmlSchemaElement Root = this.SchemaSet.GlobalElements.Values.Cast<XmlSchemaElement>()
                    .FirstOrDefault(e => e.QualifiedName == this.RootElement || (this.RootElement.Namespace.Length == 0 && e.QualifiedName.Name == this.RootElement.Name));
                if (Root == null) {
                    ValidationErrors.Add(string.Format("The schema has no global element named '{0}'.", this.RootElement));
                    return;
                }
                writer.WriteStartDocument();
                this.WriteElement(writer, Root);
                writer.WriteEndDocument();
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Writes an element, its attributes and its content from its compiled type.
        /// </summary>
        private void WriteElement(XmlWriter writer, XmlSchemaElement Element) {
            if (!Element.RefName.IsEmpty)
                Element = (XmlSchemaElement)this.SchemaSet.GlobalElements[Element.RefName];
            XmlSchemaType ElementType = Element.ElementSchemaType;
            // A type already being written further up contains itself, so it is not followed again.
            if (Element.IsAbstract || this.TypesInProgress.Contains(ElementType))
                return;

            this.TypesInProgress.Add(ElementType);
            writer.WriteStartElement(Element.QualifiedName.Name, Element.QualifiedName.Namespace);
            XmlSchemaComplexType ComplexType = ElementType as XmlSchemaComplexType;
            if (ComplexType == null) {
                writer.WriteString(SampleValue(ElementType, Element.QualifiedName.Name));
            } else {
                foreach (XmlSchemaAttribute Attribute in ComplexType.AttributeUses.Values) {
                    if (Attribute.Use != XmlSchemaUse.Prohibited)
                        writer.WriteAttributeString(Attribute.QualifiedName.Name, Attribute.QualifiedName.Namespace, SampleValue(Attribute.AttributeSchemaType, Attribute.QualifiedName.Name));
                }
                if (ComplexType.ContentType == XmlSchemaContentType.TextOnly)
                    writer.WriteString(SampleValue(ComplexType.BaseXmlSchemaType, Element.QualifiedName.Name));
                else
                    this.WriteParticle(writer, ComplexType.ContentTypeParticle);
            }
            writer.WriteEndElement();
            this.TypesInProgress.Remove(ElementType);
        }

        /// <summary>
        /// Writes a particle once, or twice when it may occur more than once, so that a repeated element shows as a list.
        /// A sequence or all writes each of its items, a choice its first.
        /// </summary>
        private void WriteParticle(XmlWriter writer, XmlSchemaParticle Particle) {
            int Times = (int)Math.Min(Particle.MaxOccurs, 2m);
            for (int i = 0; i < Times; i++) {
                if (Particle is XmlSchemaElement) {
                    this.WriteElement(writer, (XmlSchemaElement)Particle);
                } else if (Particle is XmlSchemaGroupBase) {
                    foreach (XmlSchemaParticle Item in ((XmlSchemaGroupBase)Particle).Items) {
                        this.WriteParticle(writer, Item);
                        if (Particle is XmlSchemaChoice)
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Gives a sample value for a simple type, or for a complex type's simple content: the first enumeration value
        /// of the type or of a type it restricts, else a value that fits its built-in type, else the name it is written under.
        /// </summary>
        private static string SampleValue(XmlSchemaType Type, string Name) {
            for (XmlSchemaType BaseType = Type; BaseType != null; BaseType = BaseType.BaseXmlSchemaType) {
                XmlSchemaSimpleTypeRestriction Restriction = (BaseType as XmlSchemaSimpleType)?.Content as XmlSchemaSimpleTypeRestriction;
                XmlSchemaEnumerationFacet Enumeration = Restriction == null ? null : Restriction.Facets.OfType<XmlSchemaEnumerationFacet>().FirstOrDefault();
                if (Enumeration != null)
                    return Enumeration.Value;
            }
            XmlTypeCode Code = Type.Datatype == null ? XmlTypeCode.String : Type.Datatype.TypeCode;
            switch (Code) {
                case XmlTypeCode.Boolean: return "true";
                case XmlTypeCode.DateTime: return "2000-01-01T00:00:00";
                case XmlTypeCode.Date: return "2000-01-01";
                case XmlTypeCode.Time: return "00:00:00";
                case XmlTypeCode.Duration: return "P1D";
                case XmlTypeCode.GYear: return "2000";
                case XmlTypeCode.AnyUri: return "http://example.com/";
                case XmlTypeCode.HexBinary: return "00";
                case XmlTypeCode.Base64Binary: return "AA==";
                case XmlTypeCode.NonPositiveInteger: return "0";
                case XmlTypeCode.NegativeInteger: return "-1";
            }
            if (Code == XmlTypeCode.Decimal || Code == XmlTypeCode.Float || Code == XmlTypeCode.Double || (Code >= XmlTypeCode.Integer && Code <= XmlTypeCode.PositiveInteger))
                return "1";
            return Name;
        }
    }
}
