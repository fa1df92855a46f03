/*
 * Runs XsdToClassGenerator end to end under xUnit: a schema to a sample document, XML to C#
 * source, source files to a library, and the whole chain from a schema or a plain document to
 * loaded, working classes. Every library is built at a new temp path. Generated types exist only
 * after a build, so tests reach them through Assembly.LoadFrom, Activator.CreateInstance and
 * dynamic.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using AlraVel;
using Xunit;

namespace AlraVel.Tests {

    public class XsdToClassGeneratorTests {
        /// <summary>
        /// Read relative to the test output directory, so Order.xsd must be copied there; if it is
        /// missing, the static initializer throws and every test in the class fails.
        /// </summary>
        private static readonly string OrderXsd = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Order.xsd"));

        /// <summary>
        /// One attribute, a nested element, two Note and two Line siblings so that repeats become
        /// lists, and an escaped ampersand that must be unescaped on read and escaped again on
        /// write.
        /// </summary>
        private const string OrderXml = "<Order Id=\"7\"><OrderDate>2026-12-13</OrderDate><Customer><Name>Ada</Name></Customer>"
            + "<Note>fragile &amp; dry</Note><Note>urgent</Note>"
            + "<Line><Product>Tea</Product><Quantity>2</Quantity></Line><Line><Product>Cups</Product><Quantity>6</Quantity></Line></Order>";

        /// <summary>
        /// Fragments go into {0} with no target namespace, so names such as type="Node" resolve
        /// unqualified.
        /// </summary>
        private const string Schema = "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">{0}</xs:schema>";

        private readonly XsdToClassGenerator Generator = new XsdToClassGenerator();

        /// <summary>
        /// A new GUID per call keeps each build from writing over a library that an earlier build
        /// in the same test has already loaded.
        /// </summary>
        private static string NewDllPath() {
            return Path.Combine(Path.GetTempPath(), "XsdToClassTest" + Guid.NewGuid().ToString("N") + ".dll");
        }

        [Fact]
        public void ConvertXsdToXmlWritesASampleOfTheRootElement() {
            XElement Order = XDocument.Parse(Generator.ConvertXsdToXml(OrderXsd, "Order")).Root;

            Assert.Equal("Order", Order.Name.LocalName);
            Assert.NotNull(Order.Attribute("Id"));
            // The value is the fixed one SampleValue gives for xs:date, not data from the schema.
            Assert.Equal("2000-01-01", (string)Order.Element("OrderDate"));
            // OrderXml has no Email, so the sample also writes elements that its source document
            // omits.
            Assert.NotNull(Order.Element("Customer").Element("Email"));
            // WriteParticle caps a repeatable particle at two copies, which is enough to show a
            // list.
            Assert.Equal(2, Order.Elements("Note").Count());
            Assert.Equal(2, Order.Elements("Line").Count());
            // Quantity gets "1", the sample for the decimal and integer type codes.
            Assert.Equal("1", (string)Order.Element("Line").Element("Quantity"));
            // A document that is not a schema comes back unchanged.
            Assert.Equal(OrderXml, Generator.ConvertXsdToXml(OrderXml, "Order"));
        }

        [Fact]
        public void ConvertXsdToXmlFollowsRefsChoicesExtensionsAndStopsAtRecursion() {
            // Trace: Tree's type Node extends Base, so Base's Flag and its Code ref come first.
            // Code is written with its first enumeration, B2. Child is skipped because its type
            // Node is already in progress. The choice writes only its first item, Leaf, an int, as
            // 1, and Flag, a boolean, as true.
            string Xsd = string.Format(Schema,
                "<xs:element name=\"Code\"><xs:simpleType><xs:restriction base=\"xs:string\"><xs:enumeration value=\"B2\"/><xs:enumeration value=\"C3\"/></xs:restriction></xs:simpleType></xs:element>"
                + "<xs:complexType name=\"Base\"><xs:sequence><xs:element ref=\"Code\"/></xs:sequence><xs:attribute name=\"Flag\" type=\"xs:boolean\"/></xs:complexType>"
                + "<xs:complexType name=\"Node\"><xs:complexContent><xs:extension base=\"Base\"><xs:sequence><xs:element name=\"Child\" type=\"Node\" minOccurs=\"0\"/><xs:choice><xs:element name=\"Leaf\" type=\"xs:int\"/><xs:element name=\"Other\" type=\"xs:string\"/></xs:choice></xs:sequence></xs:extension></xs:complexContent></xs:complexType>"
                + "<xs:element name=\"Tree\" type=\"Node\"/>");

            XElement Tree = XDocument.Parse(Generator.ConvertXsdToXml(Xsd, "Tree")).Root;

            Assert.Equal("<Tree Flag=\"true\"><Code>B2</Code><Leaf>1</Leaf></Tree>", Tree.ToString(SaveOptions.DisableFormatting));
        }

        [Fact]
        public void CreateCodeFromXmlWritesClassesPropertiesListsAndConstructors() {
            // With only XML and a root name, the output uses the namespace RootLibrary and names
            // classes Element_Class.
            string Code = Generator.CreateCodeFromXml(OrderXml, "Order");

            Assert.Contains("namespace OrderLibrary", Code);
            // Replace turns the expected CRLF into the platform newline, so the check also holds
            // where the newline is not CRLF.
            Assert.Contains("[Serializable]\r\npublic class Order_Class : ISerializable".Replace("\r\n", Environment.NewLine), Code);
            Assert.Contains("public class Customer_Class : ISerializable", Code);
            Assert.Contains("public class Line_Class : ISerializable", Code);
            // A repeated simple element becomes List<String>, a repeated complex one
            // List<X_Class>, and both take a List suffix.
            Assert.Contains("public List<String> NoteList", Code);
            Assert.Contains("public List<Line_Class> LineList", Code);
            // The trailing space pins the exact property OrderDate, apart from the separate
            // OrderDateXml member.
            Assert.Contains("public String OrderDate ", Code);
            Assert.Contains("public String OrderDateXml", Code);
            Assert.Contains("public Order_Class (String XmlIn)", Code);
            Assert.Contains("public Order_Class (XElement currele)", Code);
            Assert.Contains("public Order_Class ()", Code);
            Assert.Contains("public override string ToString()", Code);
        }

        [Fact]
        public void CreateCodeFromXmlNamesMembersByTheRules() {
            // Expected names: keywords and "String" gain Var, dots are dropped, hyphens become
            // underscores, and an element with only attributes still gets a class. The
            // SystemInformation subtree leaves no trace.
            string Code = Generator.CreateCodeFromXml("<Doc><class>a</class><String>b</String><po.line-no>c</po.line-no><Item code=\"x\"/><SystemInformation><Host>h</Host></SystemInformation></Doc>", "Doc");

            Assert.Contains("public String classVar ", Code);
            Assert.Contains("public String StringVar ", Code);
            Assert.Contains("public String poline_no ", Code);
            Assert.Contains("public Item_Class Item ", Code);
            Assert.Contains("public class Item_Class : ISerializable", Code);
            Assert.DoesNotContain("SystemInformation", Code);
            Assert.DoesNotContain("Host", Code);
        }

        [Fact]
        public void CreateCodeFromXmlInEspressoModeWritesATemplateFromTheXPathNode() {
            string Xml = "<Doc><Order><OrderDate>d</OrderDate><Tag>a</Tag><Tag>b</Tag><Line><Product>p</Product></Line><Line><Product>q</Product></Line></Order></Doc>";

            // The arguments after the root name go by position. Going by the asserts, the first
            // true gives $...$ template placeholders and Model names in place of a namespace and
            // _Class, and "The" starts each doc comment.
            string Code = Generator.CreateCodeFromXml(Xml, "Doc", true, "The", "//Missing/Order", true, true);

            Assert.DoesNotContain("namespace", Code);
            Assert.DoesNotContain("_Class", Code);
            Assert.Contains("public class $modelid$Model", Code);
            Assert.Contains("public List<LineModel> LineList", Code);
            Assert.Contains("public class LineModel", Code);
            // A capitalized name is split into words for the doc comment and the Display
            // attribute: OrderDate becomes "Order date".
            Assert.Contains("/// The Order date", Code);
            Assert.Contains("[Display(Name = \"Order date\", Description = \"Order date\")]", Code);
            Assert.Contains("[DataType(DataType.Text)]", Code);
            Assert.Contains("ErrorMessage = ex.Message;", Code);
            Assert.Contains("$griddetailclass$", Code);
            Assert.Contains("OrderDateXml", Code);
            Assert.Contains("public override string ToString()", Code);
            // The two spaces after "<Order" come from an empty attribute list, and the repeated
            // simple Tag is written through TagModelString.
            Assert.Contains("return \"<Order \"  + \">\" + OrderDateXml + TagModelString ", Code);

            // With both trailing flags false, the output has no lists, no Xml members and no
            // ToString, but plain properties remain.
            string Flat = Generator.CreateCodeFromXml(Xml, "Doc", true, "The", "Order", false, false);

            Assert.DoesNotContain("LineList", Flat);
            Assert.DoesNotContain("OrderDateXml", Flat);
            Assert.DoesNotContain("ToString()", Flat);
            Assert.Contains("public String OrderDate ", Flat);
        }

        [Fact]
        public void BuildLibraryCompilesOneOrSeveralFiles() {
            string First = Path.GetTempFileName(), Second = Path.GetTempFileName(), Dll = NewDllPath();
            File.WriteAllText(First, "namespace A { public class One { } }");
            File.WriteAllText(Second, "namespace A { public class Two : One { } }");

            // An empty list means success, because build errors come back as messages. Two derives
            // from One, so both files must compile together.
            Assert.Empty(Generator.BuildLibrary(First, NewDllPath()));
            Assert.Empty(Generator.BuildLibrary(new string[] { First, Second }, Dll));
            Assert.NotNull(Assembly.LoadFrom(Dll).GetType("A.Two"));
        }

        [Fact]
        public void BuildClassLibraryBuildsClassesThatReadAndWriteTheXml() {
            string Dll = NewDllPath();

            Assert.Empty(Generator.BuildClassLibrary(OrderXsd, "Order", Dll));

            // Passing a string picks the generated XmlIn constructor.
            dynamic Order = Activator.CreateInstance(Assembly.LoadFrom(Dll).GetType("OrderLibrary.Order_Class"), OrderXml);
            // Attributes are exposed with an Attribute prefix.
            Assert.Equal("7", Order.AttributeId);
            Assert.Equal("2026-12-13", Order.OrderDate);
            Assert.Equal("Ada", Order.Customer.Name);
            Assert.Equal(new List<string> { "fragile & dry", "urgent" }, Order.NoteList);
            Assert.Equal("Cups", Order.LineList[1].Product);
            string Written = Order.ToString();
            // In ToString, single simple values are wrapped in CDATA, repeated Note values are
            // escaped, and elements without attributes keep a space before ">".
            Assert.StartsWith("<Order  Id=\"7\"><OrderDate><![CDATA[2026-12-13]]></OrderDate><Customer ><Name><![CDATA[Ada]]></Name></Customer>", Written);
            Assert.Contains("</Customer><Note>fragile &amp; dry</Note><Note>urgent</Note><Line >", Written);
            Assert.EndsWith("<Line ><Product><![CDATA[Tea]]></Product><Quantity><![CDATA[2]]></Quantity></Line><Line ><Product><![CDATA[Cups]]></Product><Quantity><![CDATA[6]]></Quantity></Line></Order>", Written);
            // Feeding ToString's output back in must read the same list, which proves the round
            // trip.
            Assert.Equal(Order.NoteList, ((dynamic)Activator.CreateInstance(Order.GetType(), Written)).NoteList);

            // A default namespace, another namespace, hyphens, dots, a keyword and a name holding "Element".
            string Doc = "<Doc xmlns=\"http://shop.example/o\" xmlns:u=\"urn:u\"><po-item><po.no>5</po.no></po-item><event>x</event>"
                + "<DataElement>a</DataElement><DataElement>b</DataElement><u:Code>7</u:Code></Doc>";
            string DocDll = NewDllPath();
            Assert.Empty(Generator.BuildClassLibrary(Doc, "Doc", DocDll));
            dynamic Read = Activator.CreateInstance(Assembly.LoadFrom(DocDll).GetType("DocLibrary.Doc_Class"), Doc);
            // po-item becomes po_item and po.no becomes pono, and the default namespace adds no
            // prefix.
            Assert.Equal("5", Read.po_item.pono);
            Assert.Equal("5", ((dynamic)Activator.CreateInstance(Read.GetType(), Read.ToString())).po_item.pono);
            Assert.Equal("x", Read.eventVar);
            Assert.Equal(new List<string> { "a", "b" }, Read.DataElementList);
            // An element in another namespace is named after its namespace with punctuation
            // dropped, so urn:u plus Code gives urnuCode.
            Assert.Equal("7", Read.urnuCode);
        }

        [Fact]
        public void BuildClassLibraryGivesEachInputItsOwnNamespace() {
            // A schema and a plain document are built into one library, each in its own namespace.
            string[] Inputs = { OrderXsd, "<Invoice><Total>5</Total></Invoice>" };
            string Dll = NewDllPath(), PrefixedDll = NewDllPath();

            Assert.Empty(Generator.BuildClassLibrary(Inputs, new string[] { "Order", "Invoice" }, Dll));
            // Prefix and suffix lists apply by position, so only Order takes them, giving
            // AOrderV2Library.AOrder_ClassV2. Invoice has no entry and keeps its plain names.
            Assert.Empty(new XsdToClassGenerator().BuildClassLibrary(Inputs, new string[] { "Order", "Invoice" }, PrefixedDll, new List<string> { "A" }, new List<string> { "V2" }));

            Assembly Plain = Assembly.LoadFrom(Dll);
            Assert.NotNull(Plain.GetType("OrderLibrary.Order_Class"));
            dynamic Invoice = Activator.CreateInstance(Plain.GetType("InvoiceLibrary.Invoice_Class"), "<Invoice><Total>9</Total></Invoice>");
            Assert.Equal("9", Invoice.Total);
            Assembly Prefixed = Assembly.LoadFrom(PrefixedDll);
            Assert.NotNull(Prefixed.GetType("AOrderV2Library.AOrder_ClassV2"));
            Assert.NotNull(Prefixed.GetType("InvoiceLibrary.Invoice_Class"));
        }

        [Fact]
        public void ErrorsAreRaisedOrReturned() {
            // A type the schema cannot resolve makes the conversion throw, and the message names
            // that type.
            Exception BadSchema = Assert.ThrowsAny<Exception>(() => Generator.ConvertXsdToXml(string.Format(Schema, "<xs:element name=\"A\" type=\"NoSuchType\"/>"), "A"));
            Assert.Contains("NoSuchType", BadSchema.Message);
            Exception NoRoot = Assert.ThrowsAny<Exception>(() => Generator.ConvertXsdToXml(OrderXsd, "Invoice"));
            Assert.Contains("Invoice", NoRoot.Message);

            string Source = Path.GetTempFileName();
            File.WriteAllText(Source, "namespace A { public class One { int } }");
            // Compiler errors are returned as a non-empty list, not thrown.
            Assert.NotEmpty(Generator.BuildLibrary(Source, NewDllPath()));
        }
    }
}
