using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using System.Xml;
using System.IO;
using System.Xml.Schema;
using Microsoft.Xml.XMLGen;
using System.Linq;

namespace AlraVel {

    public class XsdToClassGenerator {
        private StringBuilder AdditionalClassesSB;
        private List<string> AddedClasses;
        private bool InEspressoMode;
        private string Prefix = string.Empty;
        private string Suffix = string.Empty;
        private string[] ReservedWords = new string[] { "STRING", "INT", "BOOL", "BOOLEAN", "CLASS" };
        private string[] Keywords = new string[] { "abstract", "as", "base", "break", "byte", "case", "catch", "char", "checked", "const", "continue", "decimal", "default", "delegate", "do", "double", "else", "enum", "event", "explicit", "extern", "false", "finally", "fixed", "float", "for", "foreach", "goto", "if", "implicit", "in", "interface", "internal", "is", "lock", "long", "namespace", "new", "null", "object", "operator", "out", "override", "params", "private", "protected", "public", "readonly", "ref", "return", "sbyte", "sealed", "short", "sizeof", "stackalloc", "static", "struct", "switch", "this", "throw", "true", "try", "typeof", "uint", "ulong", "unchecked", "unsafe", "ushort", "using", "virtual", "void", "volatile", "while" };
        private string EspressoParentClass = string.Empty;

        /// <summary>
        /// Uses XSD or XML input to create a new class library file from an input schema.  
        /// Uses namespaces to create namespaces to create nested namespaces in the source class library.
        /// </summary>
        /// <param name="XmlIn">XML or XSD input to create the class library from</param>
        /// <param name="RootNodeName">Root node name for schemas, otherwise unused for XML inputs.</param>
        /// <param name="OutputFilename">Output file path to save the class library to.  *.dll extension will be externally applied.</param>
        /// <returns>1 length list with the .NET compiler message. If output is successfully compiled, message will be empty</returns>
        public List<string> BuildClassLibrary(string XmlIn, string RootNodeName, string OutputFilename) {
            StreamWriter sw = null;
            // CompileAssemblyFromFile takes paths, so the code goes to a temp file. The file is
            // deleted in finally whether or not compilation succeeds.
            string OutputFileCode = Path.GetTempFileName();

            try {
                sw = new StreamWriter(OutputFileCode, false);
                sw.Write(CreateCodeFromXml(XmlIn, RootNodeName));
                sw.Close();
                // The writer is nulled after Close so that finally does not close it a second
                // time.
                sw = null;

                return BuildLibrary(OutputFileCode, OutputFilename);

            } catch (Exception ex) {
                throw ex;
            } finally {
                if (sw != null)
                    sw.Close();

                if (File.Exists(OutputFileCode))
                    File.Delete(OutputFileCode);
            }
        }

        /// <summary>
        /// Uses XSD or XML input to create a new class library file from an input schema.  
        /// Uses namespaces to create namespaces to create nested namespaces in the source class library.
        /// </summary>
        /// <param name="XmlsIn">XML or XSD inputs to create the class library from</param>
        /// <param name="RootNodeNames">Root node names for schemas, otherwise unused for XML inputs.</param>
        /// <param name="OutputFilename">Output file path to save the class library to.  *.dll extension will be externally applied.</param>
        /// <returns>1 length list with the .NET compiler message. If output is successfully compiled, message will be empty</returns>
        public List<string> BuildClassLibrary(string[] XmlsIn, string[] RootNodeNames, string OutputFilename) {
            StreamWriter sw = null;
            List<string> OutputFileCodeFiles = new List<string>();

            try {
                int i = 0;
                foreach (string XmlIn in XmlsIn) {
                    string OutputFileCode = Path.GetTempFileName();
                    OutputFileCodeFiles.Add(OutputFileCode);
                    sw = new StreamWriter(OutputFileCode, false);
                    // RootNodeNames must have at least as many entries as XmlsIn. Each input pairs
                    // with the name at the same index.
                    sw.Write(CreateCodeFromXml(XmlIn, RootNodeNames[i]));
                    sw.Close();
                    sw = null;
                    i++;
                }

                return BuildLibrary(OutputFileCodeFiles.ToArray(), OutputFilename);

            } catch (Exception ex) {
                throw ex;
            } finally {
                if (sw != null)
                    sw.Close();

                // Every temp file created so far is deleted, including the one whose input failed
                // to generate.
                foreach (string OutputFileCode in OutputFileCodeFiles) {
                    File.Delete(OutputFileCode);
                }
            }
        }


        /// <summary>
        /// Uses XSD or XML input to create a new class library file from an input schema.  
        /// Uses namespaces to create namespaces to create nested namespaces in the source class library.
        /// </summary>
        /// <param name="XmlsIn">XML or XSD inputs to create the class library from</param>
        /// <param name="RootNodeNames">Root node names for schemas, otherwise unused for XML inputs.</param>
        /// <param name="OutputFilename">Output file path to save the class library to.  *.dll extension will be externally applied.</param>
        /// <param name="Prefixes">Collection of prefixes.  If not enough prefixes are provided for the # being generated it will default to an empty string.</param>
        /// <param name="Suffixes">Collection of suffixes.  If not enough suffixes are provided for the # being generated it will default to an empty string.</param>
        /// <returns>1 length list with the .NET compiler message. If output is successfully compiled, message will be empty</returns>
        public List<string> BuildClassLibrary(string[] XmlsIn, string[] RootNodeNames, string OutputFilename, List<string> Prefixes, List<string> Suffixes) {
            StreamWriter sw = null;
            List<string> OutputFileCodeFiles = new List<string>();

            try {
                int i = 0;
                foreach (string XmlIn in XmlsIn) {
                    string OutputFileCode = Path.GetTempFileName();
                    OutputFileCodeFiles.Add(OutputFileCode);
                    sw = new StreamWriter(OutputFileCode, false);

                    // CreateCodeFromXml reads Prefix and Suffix from fields, so they are set per
                    // input before each call. Missing entries fall back to empty. The fields keep
                    // the last values afterwards, so a later call on this instance reuses them.
                    if (i < Prefixes.Count)
                        this.Prefix = Prefixes[i];
                    else
                        this.Prefix = string.Empty;

                    if (i < Suffixes.Count)
                        this.Suffix = Suffixes[i];
                    else
                        this.Suffix = string.Empty;

                    sw.Write(CreateCodeFromXml(XmlIn, RootNodeNames[i]));
                    sw.Close();
                    sw = null;

                    i++;
                }

                return BuildLibrary(OutputFileCodeFiles.ToArray(), OutputFilename);

            } catch (Exception ex) {
                throw ex;
            } finally {
                if (sw != null)
                    sw.Close();

                foreach (string OutputFileCode in OutputFileCodeFiles) {
                    File.Delete(OutputFileCode);
                }
            }
        }

        /// <summary>
        /// XSD's are converted to XML then processed through to separate the data into classes so that the output class represents 
        /// the entire, comprehensive class structure for the schema.  Classes are populated from XElements or XML.<br />
        /// List objects are inserted for elements that are repeated.<br />
        /// Source is abstracted so that the result is a class library representing the schema for further code development.<br />
        /// Customized for BELMEVEL XML Schemas.<br />
        /// </summary>
        /// <param name="XmlIn">The XML or XSD to create the code from.</param>
        /// <param name="RootNodeName">XSD root node name.  Ignored for XML input.</param>
        /// <returns>String representation of the compilable .NET code that results from the input XML.</returns>
        public string CreateCodeFromXml(string XmlIn, string RootNodeName) {
            try {
                var strXml = this.ConvertXsdToXml(XmlIn, RootNodeName);
                XDocument xDoc = XDocument.Parse(strXml);

                StringBuilder ReturnString = new StringBuilder();
                ReturnString.AppendLine("using System;");
                ReturnString.AppendLine("using System.Collections.Generic;");
                ReturnString.AppendLine("using System.Xml.Linq;");
                ReturnString.AppendLine("using System.Runtime.Serialization;");
                ReturnString.AppendLine();
                // The namespace is {Prefix}{root name}{Suffix}Library, e.g. Prefix "A", root
                // "Order" and Suffix "V2" give AOrderV2Library. The root's local name is used,
                // without its namespace and with hyphens made underscores, but otherwise without
                // ValidateString.
                ReturnString.AppendLine(string.Format("namespace {1}{0}{2}Library", xDoc.Root.Name.LocalName.Replace("-", "_"), this.Prefix, this.Suffix));
                ReturnString.AppendLine("{");

                // The de-duplication list is reset per document, so classes repeated across
                // several inputs are generated again in each file.
                this.AddedClasses = new List<string>();
                ReturnString.Append(this.AddNodesToClass(xDoc.Root, true, false));
                ReturnString.AppendLine("}");
                return ReturnString.ToString();
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// XSD's are converted to XML then processed through to separate the data into classes so that the output class represents 
        /// the entire, comprehensive class structure for the schema.  Classes are populated from XElements or XML.<br />
        /// List objects are inserted for elements that are repeated.<br />
        /// Source is abstracted so that the result is a class library representing the schema for further code development.<br />
        /// Customized for BELMEVEL XML Schemas.<br />
        /// </summary>
        /// <param name="XmlIn">The XML or XSD to create the code from.</param>
        /// <param name="RootNodeName">XSD root node name.  Ignored for XML input.</param>
        /// <param name="EspressoMode">Indicates to the Generator to add specific code to interface with Espresso Logic.</param>
        /// <returns>String representation of the compilable .NET code that results from the input XML.</returns>
        public string CreateCodeFromXml(string XmlIn, string RootNodeName, bool EspressoMode, string EspressoHint, string NodeXPath, bool PerformRecursion, bool IncludeSerialization) {
            try {
                var strXml = this.ConvertXsdToXml(XmlIn, RootNodeName);
                XDocument xDoc = XDocument.Parse(strXml);

                // ValidateString reads InEspressoMode and EspressoParentClass, so both must be set
                // before any class is generated.
                this.InEspressoMode = EspressoMode;
                this.EspressoParentClass = string.Empty;
                StringBuilder ReturnString = new StringBuilder();
                if (!EspressoMode) {
                    ReturnString.AppendLine("using System;");
                    ReturnString.AppendLine("using System.Collections.Generic;");
                    ReturnString.AppendLine("using System.Xml.Linq;");
                    ReturnString.AppendLine("using System.Runtime.Serialization;");
                    ReturnString.AppendLine();
                    ReturnString.AppendLine(string.Format("namespace {1}{0}{2}Library", xDoc.Root.Name.LocalName.Replace("-", "_"), this.Prefix, this.Suffix));
                    ReturnString.AppendLine("{");
                }

                this.AddedClasses = new List<string>();

                XElement ele = xDoc.Root;
                // NodeXPath is walked one segment at a time from the root. Empty segments (from a
                // leading "/" or "//") and segments with no matching child are skipped, and the
                // walk continues from the current element. EspressoParentClass ends up as the last
                // segment that matched.
                if (!string.IsNullOrEmpty(NodeXPath)) {
                    string[] nodes = NodeXPath.Split('/');
                    foreach (string node in nodes) {
                        //if element exists change the main element to the new element
                        if (!string.IsNullOrEmpty(node) && ele.Element(node) != null) {
                            ele = ele.Element(node);
                            this.EspressoParentClass = node;
                        }
                    }
                }

                ReturnString.Append(this.AddNodesToClass(ele, true, false, EspressoMode, EspressoHint, PerformRecursion, IncludeSerialization));
                if (!EspressoMode) {
                    ReturnString.AppendLine("}");
                }

                // Both fields are cleared again so that later non-Espresso calls on this instance
                // are not renamed.
                this.InEspressoMode = false;
                this.EspressoParentClass = string.Empty;
                return ReturnString.ToString();
            } catch (Exception ex) {
                throw ex;
            }
        }


        /// <summary>
        /// Converts an XSD to an example XML file that is representative of the input XML schema.
        /// </summary>
        /// <param name="Schema">Path to schema (XSD) file</param>
        /// <param name="FirstNodeName">Name of root node in XSD schema</param>
        /// <returns>XML in string format</returns>
        public string ConvertXsdToXml(string Schema, string FirstNodeName) {
            try {
                XDocument xDoc = XDocument.Parse(Schema);
                // Only a root in a namespace whose prefix is "xs" or "xsd" is treated as a schema
                // and expanded into sample XML. Any other input is returned unchanged and used as
                // the sample itself.
                if (xDoc.Root.Name.Namespace != null && !string.IsNullOrEmpty(xDoc.Root.Name.Namespace.NamespaceName)) {
                    if (xDoc.Root.GetPrefixOfNamespace(xDoc.Root.Name.Namespace)?.ToLower() == "xsd" || xDoc.Root.GetPrefixOfNamespace(xDoc.Root.Name.Namespace)?.ToLower() == "xs") {
                        //build the xml out in an output string
                        XmlSampleGenerator generator = new XmlSampleGenerator(XmlSchema.Read(XmlReader.Create(new System.IO.StringReader(Schema), new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null }), new ValidationEventHandler(this.SchemaErrorHandler)), new XmlQualifiedName(FirstNodeName));
                        StringBuilder OutputString = new StringBuilder();
                        XmlWriter xw = XmlWriter.Create(OutputString, new XmlWriterSettings());
                        generator.WriteXml(xw);
                        xw.Close();

                        // ValidationErrors is read from the type rather than the instance, and
                        // only the first message is raised.
                        if (XmlSampleGenerator.ValidationErrors != null && XmlSampleGenerator.ValidationErrors.Count > 0)
                            throw new Exception(XmlSampleGenerator.ValidationErrors[0]);

                        return OutputString.ToString();
                    }
                }
                return Schema;
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Compiles a CSharp class library from the input text file
        /// </summary>
        /// <param name="InputFilename">Input text file path with source code</param>
        /// <param name="LibraryFilename">Library file to write .NET class library to</param>
        /// <returns>List length 1, containing .NET compiler output message. If there are no compiler errors, the message will be empty</returns>
        public List<string> BuildLibrary(string InputFilename, string LibraryFilename) {
            try {
                return this.BuildLibrary(new string[] { InputFilename }, LibraryFilename);
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Compiles a CSharp class library from the input text files.  All files are compiled inside the same class library.
        /// </summary>
        /// <param name="InputFiles">Input text files requiring compilation with source code</param>
        /// <param name="LibraryFilename">Library file to write .NET class library to</param>
        /// <returns>List length 1, containing .NET compiler output message. If there are no compiler errors, the message will be empty</returns>
        public List<string> BuildLibrary(string[] InputFiles, string LibraryFilename) {
            try {
                // The generated code uses only System, System.Collections.Generic, System.Xml.Linq
                // and System.Runtime.Serialization types, so it compiles against mscorlib,
                // System.Xml and System.Xml.Linq. List<> resolves to mscorlib again.
                string[] referencedAssemblies = { typeof(string).Assembly.Location, typeof(XDocument).Assembly.Location,
                                                  typeof(IXmlLineInfo).Assembly.Location, typeof(List<>).Assembly.Location};
                CompilerParameters Params = new CompilerParameters(referencedAssemblies);
                Params.IncludeDebugInformation = false;
                // The path is used as given, with no extension added here.
                Params.OutputAssembly = LibraryFilename;
                // CompilerVersion pins the C# compiler that CodeDOM invokes to the v4.0 toolset.
                Dictionary<string, string> OptionsDictionary = new Dictionary<string, string> { { "CompilerVersion", "v4.0" } };
                CSharpCodeProvider Provider = new CSharpCodeProvider(OptionsDictionary);
                CompilerResults Results = Provider.CompileAssemblyFromFile(Params, InputFiles);
                List<string> ErrorMessageList = new List<string>();
                // Results.Errors contains warnings as well as errors, so the list can be non-empty
                // even when the assembly was built. An empty list means no diagnostics at all.
                foreach (CompilerError CompilerErrors in Results.Errors) {
                    ErrorMessageList.Add(CompilerErrors.ErrorText);
                }
                return ErrorMessageList;
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Seperates words from contact and other casings using capital letters as a delimeter.
        /// </summary>
        /// <param name="InputString">Camel, Punch or Pascal Case format word(s) to seperate</param>
        private string SeperateWords(string InputString) {
            try {
                string returnString = string.Empty;
                for (int i = 0; i < InputString.Length; i++) {
                    bool done = false;
                    if (char.IsUpper(InputString[i]) || char.IsNumber(InputString[i])) {
                        // A space is inserted only from index 2 on, and only at the start of an
                        // upper-case or digit run. For example, "lineItemCount" gives "line item
                        // count" and "PONumber" stays "PONumber". The inserted letter is
                        // lower-cased, while the first character keeps its case.
                        if (i != 0 && (i - 1 > 0) && !(char.IsUpper(InputString[i - 1]) || char.IsNumber(InputString[i - 1]))) {
                            returnString += " ";
                            returnString += char.ToLower(InputString[i]);
                            done = true;
                        }
                    }
                    if (!done) {
                        returnString += InputString[i];
                    }
                }

                return returnString;
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Throws schema parsing exception to log
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">ValidationEventArgs to throw to the log</param>
        private void SchemaErrorHandler(object sender, ValidationEventArgs e) {
            // Throwing from the validation callback turns every schema warning or error into an
            // exception for the caller.
            try {
                throw new Exception(e.Message);
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Creates LINQ query for parsing XML from a specific XNode element path
        /// </summary>
        /// <param name="element">Current element at the end of the query.</param>
        /// <returns>LINQ query string to the specific node</returns>
        private string GetNodeQuery(XElement element) {
            try {
                // The recursion climbs to the root and builds the path from the top down. The
                // root's own step, .Element("Root"), is valid on an XDocument because the
                // document's only child element is the root. For example, Line under Order under
                // the root Doc gives .Element("Doc").Element("Order").Element("Line").
                if (element.Parent == null)
                    return ".Element(\"" + element.Name + "\")";
                else
                    return GetNodeQuery(element.Parent) + ".Element(\"" + element.Name + "\")";
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Removes invalid characters for strings from class references
        /// </summary>
        /// <param name="InputXName">Name to validate</param>
        /// <returns>String with invalid characters removed</returns>
        private string ValidateString(XName InputXName) {
            try {
                return ValidateString(InputXName, false);
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Removes invalid characters for strings from class references
        /// </summary>
        /// <param name="InputXName">Name to validate</param>
        /// <returns>String with invalid characters removed</returns>
        private string ValidateString(XName InputXName, bool IsClassName) {
            try {
                string InputString = string.Empty;

                // Names in an http namespace keep only the local name. In any other namespace the
                // namespace's letters and digits are prefixed to the local name, e.g. namespace
                // "urn:ns" with local name "Id" gives "urnnsId". Names with no namespace just use
                // the local name.
                if (InputXName.NamespaceName.StartsWith("http://") || InputXName.NamespaceName.StartsWith("{http://")) {
                    InputString = InputXName.LocalName;
                } else {
                    InputString = new string(InputXName.NamespaceName.Where(char.IsLetterOrDigit).ToArray()) + InputXName.LocalName;
                }

                // The reserved-word check is case-insensitive and appends "Var", e.g. "class"
                // becomes "classVar" and "String" becomes "StringVar". Any other C# keyword gets
                // "Var" only as written, e.g. "event" becomes "eventVar" while "Event" stays.
                if (ReservedWords.Contains(InputString.ToUpper()) || Keywords.Contains(InputString))
                    InputString += "Var";

                // Dots are dropped and hyphens become underscores, e.g. "po.line-no" becomes
                // "poline_no". The generated Element("...") lookups and ToString use the
                // element's real name instead.
                if (InputString.Contains("."))
                    InputString = InputString.Replace(".", "");

                if (InEspressoMode) {
                    //because if its used contextually
                    //as in a class for a list the class doesnt match
                    //the $modelid$ so the editor spawns the model listed
                    //adding a null space bar in the subordinate class

                    if (IsClassName && InputString == EspressoParentClass)
                        InputString = "$modelid$";
                }
                return InputString.Replace("-", "_");
            } catch (Exception ex) {
                throw ex;
            }
        }


        private string ValidateClassNameString(XName InputXName) {
            try {
                return ValidateString(InputXName, true);
            } catch (Exception ex) {
                throw ex;
            }
        }


        /// <summary>
        /// Recursively parses XML document and generates C# class code.
        /// </summary>
        /// <param name="element">XML node element</param>
        /// <param name="FirstConstructor">Marks class as first constructor.  Determines if any data passed to the class on instantiation.</param> 
        /// <returns>String of C# code.</returns>
        /// <remarks>Pay special attention to the AdditionalClassesSB string builder.  This variable adds any classes from nested class structures to the main
        /// string builder.  This approach ensures no nested inner-classes are added inside a parent class.</remarks>
        private string AddNodesToClass(XElement element, bool FirstConstructor, bool IsAttribute) {
            try {
                // Element names are de-duplicated across the whole document, so an element name
                // seen twice at different depths produces only one class, shaped by its first
                // occurrence. The root is never added, so a nested element with the same name as
                // the root still gets its own class.
                if (!(AddedClasses.Contains(element.Name.ToString()))) {
                    if (!FirstConstructor)
                        AddedClasses.Add(element.Name.ToString());

                    StringBuilder ClassInfo = new StringBuilder();
                    StringBuilder AppendVariablesString1 = new StringBuilder();
                    StringBuilder AppendVariablesString2 = new StringBuilder();
                    StringBuilder AppendVariablesString3 = new StringBuilder();
                    StringBuilder AppendVariablesString4 = new StringBuilder();
                    StringBuilder AppendVariablesString5 = new StringBuilder();
                    string ClassListIteratorString = string.Empty, AttributeIteratorString = string.Empty;

                    if (FirstConstructor) {
                        ClassInfo.AppendLine("[Serializable]");
                        ClassInfo.AppendLine(string.Format("public class {2}{0}{1}{3} : ISerializable", this.ValidateString(element.Name), "_Class", this.Prefix, this.Suffix));
                    } else {
                        ClassInfo.AppendLine("[Serializable]");
                        ClassInfo.AppendLine(string.Format("public class {0}{1} : ISerializable", ValidateString(element.Name), "_Class"));
                    }

                    ClassInfo.AppendLine("{");
                    //Override ToString() Function
                    AppendVariablesString5.AppendLine("public override string ToString()");
                    AppendVariablesString5.AppendLine("{");
                    AppendVariablesString5.AppendLine("try {");
                    if (FirstConstructor) {
                        // AdditionalClassesSB is reset only at the root call. Nested calls append
                        // their class text here instead of returning it into the parent. They are
                        // then emitted after the root's closing brace, so every generated class is
                        // a top-level sibling in the namespace. A child's own descendants are
                        // appended before the child itself, because the recursive call finishes
                        // before its result is appended.
                        this.AdditionalClassesSB = new StringBuilder();
                        ClassInfo.AppendLine("private XDocument xDoc = null;");

                        //for serializable classes
                        AppendVariablesString1.AppendLine(string.Format("public {1}{0}_Class{2} (SerializationInfo info, StreamingContext context) : this((string)info.GetValue(\"str\", typeof(string)))", ValidateString(element.Name), this.Prefix, this.Suffix) + "{ }");
                        AppendVariablesString1.AppendLine("public void GetObjectData(SerializationInfo info, StreamingContext context)");
                        AppendVariablesString1.AppendLine("{");
                        AppendVariablesString1.AppendLine("info.AddValue(\"str\", this.ToString());");
                        AppendVariablesString1.AppendLine("}");

                        AppendVariablesString2.AppendLine(string.Format("public {1}{0}_Class{2} (String XmlIn)", ValidateString(element.Name), this.Prefix, this.Suffix));
                        AppendVariablesString2.AppendLine("{");
                        AppendVariablesString2.AppendLine("xDoc = XDocument.Parse(XmlIn);");
                        AppendVariablesString3.AppendLine(string.Format("public {1}{0}_Class{2} ()", ValidateString(element.Name), this.Prefix, this.Suffix));
                        AppendVariablesString3.AppendLine("{");
                        AppendVariablesString4.AppendLine(string.Format("public {1}{0}_Class{2} (XElement currele)", ValidateString(element.Name), this.Prefix, this.Suffix));
                        AppendVariablesString4.AppendLine("{");
                    } else {
                        //for serializable classes
                        AppendVariablesString1.AppendLine(string.Format("public {0}_Class (SerializationInfo info, StreamingContext context) : this((string)info.GetValue(\"str\", typeof(string)))", ValidateString(element.Name)) + "{ }");
                        AppendVariablesString1.AppendLine("public void GetObjectData(SerializationInfo info, StreamingContext context)");
                        AppendVariablesString1.AppendLine("{");
                        AppendVariablesString1.AppendLine("info.AddValue(\"str\", this.ToString());");
                        AppendVariablesString1.AppendLine("}");

                        // For nested classes the string constructor parses the text and delegates
                        // to the XElement constructor. Only the root keeps a private xDoc and
                        // reads values with absolute queries.
                        AppendVariablesString2.AppendLine(string.Format("public {0}_Class(String XmlIn) : this(XDocument.Parse(XmlIn).Root)", ValidateString(element.Name)) + "{}");
                        // For nested classes the parameterless constructor body is built in
                        // AppendVariablesString2, and AppendVariablesString3 is never emitted (see
                        // the assembly order below). Lines written to String3 for nested classes
                        // are discarded.
                        AppendVariablesString2.AppendLine(string.Format("public {0}_Class ()", ValidateString(element.Name)));
                        AppendVariablesString2.AppendLine("{");
                        AppendVariablesString4.AppendLine(string.Format("public {0}_Class (XElement currele)", ValidateString(element.Name)));
                        AppendVariablesString4.AppendLine("{");
                    }

                    //If this is the full class, include the xml document parsing for non-repeating elements.
                    AppendVariablesString2.AppendLine("try");
                    AppendVariablesString2.AppendLine("{");
                    AppendVariablesString4.AppendLine("try");
                    AppendVariablesString4.AppendLine("{");

                    ///This part uses Linq to XML
                    List<XName> listNamesUsed = new List<XName>();
                    if (IsAttribute || FirstConstructor) {
                        foreach (XAttribute xAtt in element.Attributes()) {
                            if (!listNamesUsed.Contains(ValidateString(xAtt.Name))) {
                                ClassInfo.AppendLine(string.Format("public String Attribute{0} ", ValidateString(xAtt.Name)) + "{get; set;}");

                                if (xAtt.Name == "FilterType") {
                                    ClassInfo.AppendLine(string.Format("public String Attribute{0}Xml", ValidateString(xAtt.Name)));
                                    ClassInfo.AppendLine("{");
                                    ClassInfo.AppendLine("get {");
                                    ClassInfo.AppendLine(string.Format("if (!String.IsNullOrEmpty(Attribute{0}))", ValidateString(xAtt.Name)));
                                    ClassInfo.AppendLine(string.Format("return Attribute{0};", ValidateString(xAtt.Name)));
                                    ClassInfo.AppendLine("return \"A\";");
                                    ClassInfo.AppendLine("}");
                                    ClassInfo.AppendLine("}");
                                }

                                // The attribute is read through its parent's absolute path from
                                // the document root. This path is used only by the root class,
                                // whose attributes sit on the root element.
                                string queryString = string.Format("{0}.Attribute(\"{1}\").Value;", this.GetNodeQuery(xAtt.Parent), xAtt.Name);

                                //Independent Class Information -- Write XML input constructor
                                if (FirstConstructor) {
                                    AppendVariablesString2.AppendLine("if (xDoc" + string.Format("{0}.Attribute(\"{1}\")", GetNodeQuery(xAtt.Parent), xAtt.Name) + " != null)");
                                    AppendVariablesString2.AppendLine("Attribute" + ValidateString(xAtt.Name) + " = xDoc" + queryString);
                                }

                                //Write XElement Input Constructor
                                AppendVariablesString4.AppendLine("if (currele.Attribute(\"" + xAtt.Name + "\") != null)");
                                AppendVariablesString4.AppendLine("Attribute" + ValidateString(xAtt.Name) + " = currele.Attribute(\"" + xAtt.Name + "\").Value;");


                                //Write ToString() Function
                                if (xAtt.Name == "FilterType") {
                                    // FilterType is written through its Xml getter, which falls
                                    // back to "A" when the attribute is empty, so ToString always
                                    // emits FilterType with a value.
                                    AttributeIteratorString += string.Format(" + \" {1}=\" + \"\\\"\" + System.Security.SecurityElement.Escape(Attribute{0}Xml) + \"\\\"\"", ValidateString(xAtt.Name), xAtt.Name.LocalName);
                                } else {
                                    AttributeIteratorString += string.Format(" + \" {1}=\" + \"\\\"\" + System.Security.SecurityElement.Escape(Attribute{0}) + \"\\\"\"", ValidateString(xAtt.Name), xAtt.Name.LocalName);
                                }
                            }
                        }
                    }

                    if (!IsAttribute) {
                        foreach (XElement xele in element.Elements()) {
                            bool IsList = false;
                            // Elements named SystemInformation are never turned into members.
                            if (ValidateString(xele.Name) != "SystemInformation" && !(listNamesUsed.Contains(ValidateString(xele.Name)))) {

                                //Is This Element a List Element? <-- Significant - checks for inner elements to remove
                                if (element.Elements(xele.Name).Count() > 1) {
                                    IsList = true;
                                    // Recording the repeated name makes the later siblings with
                                    // the same name skip the outer test, so each list is generated
                                    // once from its first occurrence. List<XName>.Contains
                                    // receives a string here, which converts implicitly to XName.
                                    listNamesUsed.Add(ValidateString(xele.Name));
                                }

                                //Classes
                                if (xele.Elements().Count() > 0) {
                                    if (IsList) {
                                        ClassInfo.AppendLine(string.Format("public List<{0}_Class> {0}List ", ValidateString(xele.Name)) + " {get; set;}");

                                        //Constructor Initialization
                                        AppendVariablesString2.AppendLine(string.Format("{0}List = new List<{0}_Class>();", ValidateString(xele.Name)));
                                        AppendVariablesString3.AppendLine(string.Format("{0}List = new List<{0}_Class>();", ValidateString(xele.Name)));
                                        AppendVariablesString4.AppendLine(string.Format("{0}List = new List<{0}_Class>();", ValidateString(xele.Name)));

                                        string queryString = this.GetNodeQuery(xele);
                                        // GetNodeQuery always ends in .Element("Name"). Inserting
                                        // "s" right after the last ".Element" (8 characters) turns
                                        // that final step into .Elements(...) so every repeated
                                        // sibling is enumerated. For example,
                                        // .Element("Order").Element("Line") becomes
                                        // .Element("Order").Elements("Line").
                                        queryString = queryString.Insert(queryString.LastIndexOf(".Element(") + 8, "s");

                                        //Write to XML
                                        if (FirstConstructor) {
                                            AppendVariablesString2.AppendLine("try");
                                            AppendVariablesString2.AppendLine("{");
                                            AppendVariablesString2.AppendLine(string.Format("foreach (XElement ChildEle in xDoc{0})", queryString));
                                            AppendVariablesString2.AppendLine("{");
                                            AppendVariablesString2.AppendLine(string.Format("{0}List.Add(new {0}_Class(ChildEle));", ValidateString(xele.Name)));
                                            AppendVariablesString2.AppendLine("}");
                                            AppendVariablesString2.AppendLine("} catch (Exception)");
                                            AppendVariablesString2.AppendLine("{}");
                                        }

                                        //Write to XElement Constructor
                                        AppendVariablesString4.AppendLine("try");
                                        AppendVariablesString4.AppendLine("{");
                                        AppendVariablesString4.AppendLine(string.Format("foreach (XElement ChildEle in currele.Elements(\"{0}\"))", xele.Name));
                                        AppendVariablesString4.AppendLine("{");
                                        AppendVariablesString4.AppendLine(string.Format("{0}List.Add(new {0}_Class(ChildEle));", ValidateString(xele.Name)));
                                        AppendVariablesString4.AppendLine("}");
                                        AppendVariablesString4.AppendLine("} catch (Exception)");
                                        AppendVariablesString4.AppendLine("{}");

                                        //Write toString() Function
                                        AppendVariablesString5.AppendLine(string.Format("String {0}_ClassString = String.Empty;", this.ValidateString(xele.Name)));
                                        AppendVariablesString5.AppendLine("try");
                                        AppendVariablesString5.AppendLine("{");
                                        AppendVariablesString5.AppendLine(string.Format("foreach ({0}_Class lc in {0}List)", this.ValidateString(xele.Name)));
                                        AppendVariablesString5.AppendLine("{");
                                        AppendVariablesString5.AppendLine(string.Format("{0}_ClassString += lc.ToString();", this.ValidateString(xele.Name)));
                                        AppendVariablesString5.AppendLine("}");
                                        AppendVariablesString5.AppendLine("} catch (Exception)");
                                        AppendVariablesString5.AppendLine("{}");
                                        ClassListIteratorString += string.Format("+ {0}_ClassString ", this.ValidateString(xele.Name));
                                    } else {
                                        ClassInfo.AppendLine(string.Format("public {0}_Class {0} ", this.ValidateString(xele.Name)) + " {get; set;}");

                                        //Write to XML
                                        if (FirstConstructor) {
                                            // The root reads each child with an absolute path
                                            // starting from xDoc (for example
                                            // xDoc.Element("Order").Element("Header")). Nested
                                            // classes use currele.Element(name) relative to their
                                            // own element.
                                            AppendVariablesString2.AppendLine(string.Format("{0} = new {0}_Class({1});", this.ValidateString(xele.Name), ("xDoc" + this.GetNodeQuery(xele))));
                                            // The root's parameterless constructor creates empty
                                            // child objects so that the properties are not null.
                                            AppendVariablesString3.AppendLine(string.Format("{0} = new {0}_Class();", this.ValidateString(xele.Name)));
                                        } else {
                                            AppendVariablesString2.AppendLine(string.Format("{0} = new {0}_Class();", this.ValidateString(xele.Name)));
                                        }

                                        //Write to XElements
                                        AppendVariablesString4.AppendLine(string.Format("{0} = new {0}_Class(currele.Element(\"{1}\"));", this.ValidateString(xele.Name), xele.Name));

                                        //Write toString() Function
                                        ClassListIteratorString += string.Format("+ {0}.ToString() ", this.ValidateString(xele.Name));

                                    }

                                    ClassInfo.AppendLine();

                                    //Now Evaluate for sub-elements
                                    this.AdditionalClassesSB.AppendLine(this.AddNodesToClass(xele, false, false));
                                    this.AdditionalClassesSB.AppendLine();
                                } else if (xele.Attributes().Count() > 0 && ValidateString(xele.Attributes().First().Name) != "nil") {
                                    ClassInfo.AppendLine(string.Format("public {0}_Class {0} ", this.ValidateString(xele.Name)) + " {get; set;}");

                                    //Write to XML
                                    if (FirstConstructor) {
                                        AppendVariablesString2.AppendLine(string.Format("{0} = new {0}_Class({1});", this.ValidateString(xele.Name), ("xDoc" + this.GetNodeQuery(xele))));
                                        AppendVariablesString3.AppendLine(string.Format("{0} = new {0}_Class();", this.ValidateString(xele.Name)));
                                    } else {
                                        AppendVariablesString2.AppendLine(string.Format("{0} = new {0}_Class();", this.ValidateString(xele.Name)));
                                    }

                                    //Write to XElements
                                    AppendVariablesString4.AppendLine(string.Format("{0} = new {0}_Class(currele.Element(\"{1}\"));", this.ValidateString(xele.Name), xele.Name));

                                    //Write toString() Function
                                    ClassListIteratorString += string.Format("+ {0}.ToString() ", ValidateString(xele.Name));
                                    ClassInfo.AppendLine();

                                    //Now Evaluate for sub-elements
                                    this.AdditionalClassesSB.AppendLine(this.AddNodesToClass(xele, false, true));
                                    this.AdditionalClassesSB.AppendLine();
                                }
                                // Simple Types
                                else //Not a class shell for individual elements.
                                {

                                    if (IsList) {
                                        ClassInfo.AppendLine(string.Format("public List<String> {0}List ", this.ValidateString(xele.Name)) + "{get; set;}");

                                        //Constructor Initialization
                                        AppendVariablesString2.AppendLine(ValidateString(xele.Name) + "List = new List<String>();");
                                        AppendVariablesString3.AppendLine(ValidateString(xele.Name) + "List = new List<String>();");
                                        AppendVariablesString4.AppendLine(ValidateString(xele.Name) + "List = new List<String>();");


                                        //Write to XML
                                        string queryString = this.GetNodeQuery(xele);
                                        queryString = queryString.Insert(queryString.LastIndexOf(".Element(") + 8, "s");

                                        if (FirstConstructor) {
                                            AppendVariablesString2.AppendLine("try");
                                            AppendVariablesString2.AppendLine("{");
                                            AppendVariablesString2.AppendLine(string.Format("foreach (XElement ChildEle in xDoc{0})", queryString));
                                            AppendVariablesString2.AppendLine("{");
                                            AppendVariablesString2.AppendLine(string.Format("{0}List.Add(ChildEle.Value);", this.ValidateString(xele.Name)));
                                            AppendVariablesString2.AppendLine("}");
                                            AppendVariablesString2.AppendLine("} catch (Exception)");
                                            AppendVariablesString2.AppendLine("{}");
                                        }

                                        //Write to XElement Constructor
                                        AppendVariablesString4.AppendLine("try");
                                        AppendVariablesString4.AppendLine("{");
                                        // Only direct children of currele with this exact name are
                                        // collected.
                                        AppendVariablesString4.AppendLine(string.Format("foreach (XElement ChildEle in currele.Elements(\"{0}\"))", xele.Name));
                                        AppendVariablesString4.AppendLine("{");
                                        AppendVariablesString4.AppendLine(string.Format("{0}List.Add(ChildEle.Value);", ValidateString(xele.Name)));
                                        AppendVariablesString4.AppendLine("}");
                                        AppendVariablesString4.AppendLine("} catch (Exception)");
                                        AppendVariablesString4.AppendLine("{}");

                                        //Write toString() Function
                                        AppendVariablesString5.AppendLine(string.Format("String {0}_ClassString = String.Empty;", this.ValidateString(xele.Name)));
                                        AppendVariablesString5.AppendLine("try");
                                        AppendVariablesString5.AppendLine("{");
                                        AppendVariablesString5.AppendLine(string.Format("foreach (String lc in {0}List)", this.ValidateString(xele.Name)));
                                        AppendVariablesString5.AppendLine("{");
                                        AppendVariablesString5.AppendLine(string.Format("{0}_ClassString += \"<{1}>\" + System.Security.SecurityElement.Escape(lc) + \"</{1}>\";", this.ValidateString(xele.Name), xele.Name.LocalName));
                                        AppendVariablesString5.AppendLine("}");
                                        AppendVariablesString5.AppendLine("} catch (Exception)");
                                        AppendVariablesString5.AppendLine("{}");
                                        AppendVariablesString5.AppendLine("{}");
                                        ClassListIteratorString += string.Format("+ {0}_ClassString ", ValidateString(xele.Name));
                                    } else {
                                        ClassInfo.AppendLine(string.Format("public String {0} ", this.ValidateString(xele.Name)) + "{get; set;}");

                                        ClassInfo.AppendLine(string.Format("public String {0}Xml", this.ValidateString(xele.Name)));
                                        ClassInfo.AppendLine("{");
                                        ClassInfo.AppendLine("get {");
                                        ClassInfo.AppendLine(string.Format("if (!String.IsNullOrEmpty({0}))", ValidateString(xele.Name)));
                                        // The CDATA terminator is emitted as two adjacent
                                        // literals, "]" and "]>", which yield "]]>" at run time.
                                        // An empty value yields "" so no empty element is written.
                                        ClassInfo.AppendLine(string.Format("return \"<{1}><![CDATA[\" + {0} + \"]\" + \"]></{1}>\";", ValidateString(xele.Name), xele.Name.LocalName));
                                        ClassInfo.AppendLine("return \"\";");
                                        ClassInfo.AppendLine("}");
                                        ClassInfo.AppendLine("}");

                                        //Write to XML
                                        string queryString = this.GetNodeQuery(xele) + ".Value;";

                                        if (FirstConstructor) {
                                            // The null check covers only the element itself; its
                                            // value is read only when it is present.
                                            AppendVariablesString2.AppendLine("if (xDoc" + GetNodeQuery(xele) + " != null)");
                                            AppendVariablesString2.AppendLine(ValidateString(xele.Name) + " = xDoc" + queryString);
                                        }

                                        //Write to XElements
                                        AppendVariablesString4.AppendLine("if (currele.Element(\"" + xele.Name + "\") != null)");
                                        AppendVariablesString4.AppendLine(ValidateString(xele.Name) + " = currele.Element(\"" + xele.Name + "\").Value;");

                                        //To String 
                                        ClassListIteratorString += string.Format("+ {0}Xml ", this.ValidateString(xele.Name));
                                    }
                                }
                            }
                        }
                    }

                    // The leading "" makes the generated + chain start from a string literal, so
                    // it compiles even when the first term is a property. When every child
                    // contributes nothing, the chain is empty and the condition tests "" only,
                    // which falls through to the else branch.
                    AppendVariablesString5.AppendLine(string.Format("if (!String.IsNullOrEmpty(\"\" {0}))", ClassListIteratorString));
                    // The attributes are concatenated inside the opening tag and the child
                    // fragments between the tags. For example, with one attribute Id="7" and one
                    // simple child Name "x", the result is <Item
                    // Id="7"><Name><![CDATA[x]]></Name></Item>.
                    AppendVariablesString5.AppendLine(string.Format("return \"<{0} \" {2} + \">\" {1} + \"</{0}>\";", element.Name.LocalName, ClassListIteratorString, AttributeIteratorString));
                    AppendVariablesString5.AppendLine("else");
                    if (!string.IsNullOrEmpty(AttributeIteratorString)) {
                        AppendVariablesString5.AppendLine(string.Format("return \"<{0} \" {1} + \"></{0}>\";", element.Name.LocalName, AttributeIteratorString));
                    } else {
                        AppendVariablesString5.AppendLine("return \"\";");
                    }
                    // If building the text throws, the generated ToString still returns an element
                    // carrying only the attributes.
                    AppendVariablesString5.AppendLine("} catch (Exception) { " + string.Format("return \"<{0} \" {1} + \"></{0}>\"", element.Name.LocalName, AttributeIteratorString) + ";}");
                    AppendVariablesString5.AppendLine("}");

                    AppendVariablesString2.AppendLine("} catch (Exception)");
                    AppendVariablesString2.AppendLine("{}");
                    AppendVariablesString2.AppendLine("}");

                    AppendVariablesString3.AppendLine("}");
                    AppendVariablesString4.AppendLine("} catch (Exception)");
                    AppendVariablesString4.AppendLine("{}");
                    AppendVariablesString4.AppendLine("}");

                    // Member order in each generated class is fixed: properties, then
                    // serialization members (String1), then the string and parameterless
                    // constructors (String2/String3), then the XElement constructor (String4),
                    // then ToString (String5).
                    if (FirstConstructor) {
                        ClassInfo.Append(AppendVariablesString1.ToString());
                        ClassInfo.Append(AppendVariablesString2.ToString());
                        ClassInfo.Append(AppendVariablesString3.ToString());
                    } else {
                        ClassInfo.Append(AppendVariablesString1.ToString());
                        ClassInfo.Append(AppendVariablesString2.ToString());
                    }

                    ClassInfo.Append(AppendVariablesString4.ToString());
                    ClassInfo.Append(AppendVariablesString5.ToString());

                    ClassInfo.AppendLine("}");

                    if (FirstConstructor) {
                        ClassInfo.Append(this.AdditionalClassesSB.ToString());
                    }
                    return ClassInfo.ToString();
                } else {
                    return "";
                }

            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Recursively parses XML document and generates C# class code.
        /// </summary>
        /// <param name="element">XML node element</param>
        /// <param name="FirstConstructor">Marks class as first constructor.  Determines if any data passed to the class on instantiation.</param> 
        /// <returns>String of C# code.</returns>
        /// <remarks>Pay special attention to the AdditionalClassesSB string builder.  This variable adds any classes from nested class structures to the main
        /// string builder.  This approach ensures no nested inner-classes are added inside a parent class.</remarks>
        private string AddNodesToClass(XElement element, bool FirstConstructor, bool IsAttribute, bool EspressoMode, string EspressoHint, bool PerformRecursion, bool IncludeSerialization) {
            try {
                if (!(AddedClasses.Contains(element.Name.ToString()))) {
                    if (!FirstConstructor)
                        AddedClasses.Add(element.Name.ToString());

                    StringBuilder ClassInfo = new StringBuilder();
                    StringBuilder AppendVariablesString1 = new StringBuilder();
                    StringBuilder AppendVariablesString2 = new StringBuilder();
                    StringBuilder AppendVariablesString3 = new StringBuilder();
                    StringBuilder AppendVariablesString4 = new StringBuilder();
                    StringBuilder AppendVariablesString5 = new StringBuilder();
                    string ClassListIteratorString = string.Empty, AttributeIteratorString = string.Empty;

                    if (FirstConstructor) {
                        if (EspressoMode) {
                            ClassInfo.AppendLine(string.Format("public class {2}{0}{1}{3}", this.ValidateClassNameString(element.Name), "_Class", this.Prefix, this.Suffix));
                        } else {
                            // Espresso classes get no [Serializable] or ISerializable and no
                            // serialization constructor. They still get the string, parameterless
                            // and XElement constructors.
                            ClassInfo.AppendLine("[Serializable]");
                            ClassInfo.AppendLine(string.Format("public class {2}{0}{1}{3} : ISerializable", this.ValidateClassNameString(element.Name), "_Class", this.Prefix, this.Suffix));
                        }
                    } else {
                        if (EspressoMode) {
                            ClassInfo.AppendLine(string.Format("public class {0}{1}", this.ValidateClassNameString(element.Name), "_Class"));
                        } else {
                            ClassInfo.AppendLine("[Serializable]");
                            ClassInfo.AppendLine(string.Format("public class {0}{1} : ISerializable", this.ValidateClassNameString(element.Name), "_Class"));
                        }
                    }

                    ClassInfo.AppendLine("{");
                    //Override ToString() Function
                    AppendVariablesString5.AppendLine("public override string ToString()");
                    AppendVariablesString5.AppendLine("{");
                    AppendVariablesString5.AppendLine("try {");
                    if (FirstConstructor) {
                        this.AdditionalClassesSB = new StringBuilder();
                        ClassInfo.AppendLine("private XDocument xDoc = null;");

                        if (!EspressoMode) {
                            //for serializable classes
                            AppendVariablesString1.AppendLine(string.Format("public {1}{0}_Class{2} (SerializationInfo info, StreamingContext context) : this((string)info.GetValue(\"str\", typeof(string)))", ValidateString(element.Name), this.Prefix, this.Suffix) + "{ }");
                            AppendVariablesString1.AppendLine("public void GetObjectData(SerializationInfo info, StreamingContext context)");
                            AppendVariablesString1.AppendLine("{");
                            AppendVariablesString1.AppendLine("info.AddValue(\"str\", this.ToString());");
                            AppendVariablesString1.AppendLine("}");
                        }

                        AppendVariablesString2.AppendLine(string.Format("public {1}{0}_Class{2} (String XmlIn)", this.ValidateClassNameString(element.Name), this.Prefix, this.Suffix));
                        AppendVariablesString2.AppendLine("{");
                        AppendVariablesString2.AppendLine("xDoc = XDocument.Parse(XmlIn);");
                        AppendVariablesString3.AppendLine(string.Format("public {1}{0}_Class{2} ()", this.ValidateClassNameString(element.Name), this.Prefix, this.Suffix));
                        AppendVariablesString3.AppendLine("{");
                        AppendVariablesString4.AppendLine(string.Format("public {1}{0}_Class{2} (XElement currele)", this.ValidateClassNameString(element.Name), this.Prefix, this.Suffix));
                        AppendVariablesString4.AppendLine("{");
                    } else {
                        if (!EspressoMode) {
                            //for serializable classes
                            AppendVariablesString1.AppendLine(string.Format("public {0}_Class (SerializationInfo info, StreamingContext context) : this((string)info.GetValue(\"str\", typeof(string)))", ValidateString(element.Name)) + "{ }");
                            AppendVariablesString1.AppendLine("public void GetObjectData(SerializationInfo info, StreamingContext context)");
                            AppendVariablesString1.AppendLine("{");
                            AppendVariablesString1.AppendLine("info.AddValue(\"str\", this.ToString());");
                            AppendVariablesString1.AppendLine("}");
                            AppendVariablesString2.AppendLine(string.Format("public {0}_Class(String XmlIn) : this(XDocument.Parse(XmlIn).Root)", ValidateClassNameString(element.Name)) + "{}");
                        }
                        AppendVariablesString2.AppendLine(string.Format("public {0}_Class ()", ValidateClassNameString(element.Name)));
                        AppendVariablesString2.AppendLine("{");
                        AppendVariablesString4.AppendLine(string.Format("public {0}_Class (XElement currele)", ValidateClassNameString(element.Name)));
                        AppendVariablesString4.AppendLine("{");
                    }

                    //If this is the full class, include the xml document parsing for non-repeating elements.
                    AppendVariablesString2.AppendLine("try");
                    AppendVariablesString2.AppendLine("{");
                    AppendVariablesString4.AppendLine("try");
                    AppendVariablesString4.AppendLine("{");

                    ///This part uses Linq to XML
                    List<XName> listNamesUsed = new List<XName>();
                    if (IsAttribute || FirstConstructor) {
                        foreach (XAttribute xAtt in element.Attributes()) {
                            // This overload compares raw XNames, while the other overload compares
                            // the names after ValidateString. The two can disagree for names that
                            // ValidateString changes, such as names with a dot or a hyphen.
                            if (!listNamesUsed.Contains(xAtt.Name)) {
                                ClassInfo.AppendLine(string.Format("public String Attribute{0} ", ValidateString(xAtt.Name)) + "{get; set;}");

                                if (xAtt.Name == "FilterType") {
                                    ClassInfo.AppendLine(string.Format("public String Attribute{0}Xml", ValidateString(xAtt.Name)));
                                    ClassInfo.AppendLine("{");
                                    ClassInfo.AppendLine("get {");
                                    ClassInfo.AppendLine(string.Format("if (!String.IsNullOrEmpty(Attribute{0}))", ValidateString(xAtt.Name)));
                                    ClassInfo.AppendLine(string.Format("return Attribute{0};", ValidateString(xAtt.Name)));
                                    ClassInfo.AppendLine("return \"A\";");
                                    ClassInfo.AppendLine("}");
                                    ClassInfo.AppendLine("}");
                                }

                                string queryString = string.Format("{0}.Attribute(\"{1}\").Value;", this.GetNodeQuery(xAtt.Parent), xAtt.Name);

                                //Independent Class Information -- Write XML input constructor
                                if (FirstConstructor) {
                                    AppendVariablesString2.AppendLine("if (xDoc" + string.Format("{0}.Attribute(\"{1}\")", GetNodeQuery(xAtt.Parent), xAtt.Name) + " != null)");
                                    AppendVariablesString2.AppendLine("Attribute" + ValidateString(xAtt.Name) + " = xDoc" + queryString);
                                }

                                //Write XElement Input Constructor
                                AppendVariablesString4.AppendLine("if (currele.Attribute(\"" + xAtt.Name + "\") != null)");
                                AppendVariablesString4.AppendLine("Attribute" + ValidateString(xAtt.Name) + " = currele.Attribute(\"" + xAtt.Name + "\").Value;");


                                //Write ToString() Function
                                if (xAtt.Name == "FilterType") {
                                    AttributeIteratorString += string.Format(" + \" {1}=\" + \"\\\"\" + System.Security.SecurityElement.Escape(Attribute{0}Xml) + \"\\\"\"", ValidateString(xAtt.Name), xAtt.Name.LocalName);
                                } else {
                                    AttributeIteratorString += string.Format(" + \" {1}=\" + \"\\\"\" + System.Security.SecurityElement.Escape(Attribute{0}) + \"\\\"\"", ValidateString(xAtt.Name), xAtt.Name.LocalName);
                                }
                            }
                        }
                    }

                    if (!IsAttribute) {
                        foreach (XElement xele in element.Elements()) {
                            bool IsList = false;
                            if (ValidateString(xele.Name) != "SystemInformation" && !(listNamesUsed.Contains(xele.Name))) {

                                //Is This Element a List Element? <-- Significant - checks for inner elements to remove
                                if (element.Elements(xele.Name).Count() > 1) {
                                    IsList = true;
                                    listNamesUsed.Add(xele.Name);
                                }

                                //Classes
                                if (xele.Elements().Count() > 0) {
                                    // With PerformRecursion false, elements that have children
                                    // produce no property, no constructor code and no nested
                                    // class. Only attributes and simple values are kept.
                                    if (PerformRecursion) {
                                        if (IsList) {
                                            ClassInfo.AppendLine(string.Format("public List<{0}_Class> {0}List ", ValidateClassNameString(xele.Name)) + " {get; set;}");

                                            //Constructor Initialization
                                            AppendVariablesString2.AppendLine(string.Format("{0}List = new List<{0}_Class>();", ValidateClassNameString(xele.Name)));
                                            AppendVariablesString3.AppendLine(string.Format("{0}List = new List<{0}_Class>();", ValidateClassNameString(xele.Name)));
                                            AppendVariablesString4.AppendLine(string.Format("{0}List = new List<{0}_Class>();", ValidateClassNameString(xele.Name)));

                                            string queryString = this.GetNodeQuery(xele);
                                            queryString = queryString.Insert(queryString.LastIndexOf(".Element(") + 8, "s");

                                            //Write to XML
                                            if (FirstConstructor) {
                                                AppendVariablesString2.AppendLine("try");
                                                AppendVariablesString2.AppendLine("{");
                                                AppendVariablesString2.AppendLine(string.Format("foreach (XElement ChildEle in xDoc{0})", queryString));
                                                AppendVariablesString2.AppendLine("{");
                                                AppendVariablesString2.AppendLine(string.Format("{0}List.Add(new {0}_Class(ChildEle));", ValidateClassNameString(xele.Name)));
                                                AppendVariablesString2.AppendLine("}");
                                                AppendVariablesString2.AppendLine("} catch (Exception)");
                                                AppendVariablesString2.AppendLine("{}");
                                            }

                                            //Write to XElement Constructor
                                            AppendVariablesString4.AppendLine("try");
                                            AppendVariablesString4.AppendLine("{");
                                            AppendVariablesString4.AppendLine(string.Format("foreach (XElement ChildEle in currele.Elements(\"{0}\"))", xele.Name));
                                            AppendVariablesString4.AppendLine("{");
                                            AppendVariablesString4.AppendLine(string.Format("{0}List.Add(new {0}_Class(ChildEle));", ValidateClassNameString(xele.Name)));
                                            AppendVariablesString4.AppendLine("}");
                                            AppendVariablesString4.AppendLine("} catch (Exception)");
                                            AppendVariablesString4.AppendLine("{}");

                                            //Write toString() Function
                                            AppendVariablesString5.AppendLine(string.Format("String {0}_ClassString = String.Empty;", this.ValidateClassNameString(xele.Name)));
                                            AppendVariablesString5.AppendLine("try");
                                            AppendVariablesString5.AppendLine("{");
                                            AppendVariablesString5.AppendLine(string.Format("foreach ({0}_Class lc in {0}List)", this.ValidateClassNameString(xele.Name)));
                                            AppendVariablesString5.AppendLine("{");
                                            AppendVariablesString5.AppendLine(string.Format("{0}_ClassString += lc.ToString();", this.ValidateClassNameString(xele.Name)));
                                            AppendVariablesString5.AppendLine("}");
                                            AppendVariablesString5.AppendLine("} catch (Exception)");
                                            AppendVariablesString5.AppendLine("{}");
                                            ClassListIteratorString += string.Format("+ {0}_ClassString ", this.ValidateClassNameString(xele.Name));
                                        } else {
                                            ClassInfo.AppendLine(string.Format("public {0}_Class {0} ", this.ValidateClassNameString(xele.Name)) + " {get; set;}");

                                            //Write to XML
                                            if (FirstConstructor) {
                                                AppendVariablesString2.AppendLine(string.Format("{0} = new {0}_Class({1});", this.ValidateClassNameString(xele.Name), ("xDoc" + this.GetNodeQuery(xele))));
                                                AppendVariablesString3.AppendLine(string.Format("{0} = new {0}_Class();", this.ValidateClassNameString(xele.Name)));
                                            } else {
                                                AppendVariablesString2.AppendLine(string.Format("{0} = new {0}_Class();", this.ValidateClassNameString(xele.Name)));
                                            }

                                            //Write to XElements
                                            AppendVariablesString4.AppendLine(string.Format("{0} = new {0}_Class(currele.Element(\"{1}\"));", this.ValidateClassNameString(xele.Name), xele.Name));

                                            //Write toString() Function
                                            ClassListIteratorString += string.Format("+ {0}.ToString() ", this.ValidateClassNameString(xele.Name));
                                        }
                                        ClassInfo.AppendLine();

                                        //Now Evaluate for sub-elements
                                        this.AdditionalClassesSB.AppendLine(this.AddNodesToClass(xele, false, false, EspressoMode, EspressoHint, PerformRecursion, IncludeSerialization));
                                        this.AdditionalClassesSB.AppendLine();
                                    }
                                } else if (xele.Attributes().Count() > 0 && ValidateString(xele.Attributes().First().Name) != "nil") {
                                    // With PerformRecursion false, attribute-only elements are
                                    // dropped in the same way as complex ones.
                                    if (PerformRecursion) {
                                        ClassInfo.AppendLine(string.Format("public {0}_Class {0} ", this.ValidateClassNameString(xele.Name)) + " {get; set;}");

                                        //Write to XML
                                        if (FirstConstructor) {
                                            AppendVariablesString2.AppendLine(string.Format("{0} = new {0}_Class({1});", this.ValidateClassNameString(xele.Name), ("xDoc" + this.GetNodeQuery(xele))));
                                            AppendVariablesString3.AppendLine(string.Format("{0} = new {0}_Class();", this.ValidateClassNameString(xele.Name)));
                                        } else {
                                            AppendVariablesString2.AppendLine(string.Format("{0} = new {0}_Class();", this.ValidateClassNameString(xele.Name)));
                                        }

                                        //Write to XElements
                                        AppendVariablesString4.AppendLine(string.Format("{0} = new {0}_Class(currele.Element(\"{1}\"));", this.ValidateClassNameString(xele.Name), xele.Name));

                                        //Write toString() Function
                                        ClassListIteratorString += string.Format("+ {0}.ToString() ", ValidateClassNameString(xele.Name));
                                        ClassInfo.AppendLine();

                                        //Now Evaluate for sub-elements
                                        this.AdditionalClassesSB.AppendLine(this.AddNodesToClass(xele, false, true, EspressoMode, EspressoHint, PerformRecursion, IncludeSerialization));
                                        this.AdditionalClassesSB.AppendLine();
                                    }
                                }
                                // Simple Types
                                else //Not a class shell for individual elements.
                                {

                                    // Repeated simple elements become List<String>. In each
                                    // constructor that reads from XML, the list is filled from
                                    // every matching sibling's Value.
                                    if (IsList) {
                                        ClassInfo.AppendLine(string.Format("public List<String> {0}List ", this.ValidateString(xele.Name)) + "{get; set;}");

                                        //Constructor Initialization
                                        AppendVariablesString2.AppendLine(ValidateString(xele.Name) + "List = new List<String>();");
                                        AppendVariablesString3.AppendLine(ValidateString(xele.Name) + "List = new List<String>();");
                                        AppendVariablesString4.AppendLine(ValidateString(xele.Name) + "List = new List<String>();");


                                        //Write to XML
                                        string queryString = this.GetNodeQuery(xele);
                                        queryString = queryString.Insert(queryString.LastIndexOf(".Element(") + 8, "s");

                                        if (FirstConstructor) {
                                            AppendVariablesString2.AppendLine("try");
                                            AppendVariablesString2.AppendLine("{");
                                            AppendVariablesString2.AppendLine(string.Format("foreach (XElement ChildEle in xDoc{0})", queryString));
                                            AppendVariablesString2.AppendLine("{");
                                            AppendVariablesString2.AppendLine(string.Format("{0}List.Add(ChildEle.Value);", this.ValidateString(xele.Name)));
                                            AppendVariablesString2.AppendLine("}");
                                            AppendVariablesString2.AppendLine("} catch (Exception)");
                                            AppendVariablesString2.AppendLine("{}");
                                        }

                                        //Write to XElement Constructor
                                        AppendVariablesString4.AppendLine("try");
                                        AppendVariablesString4.AppendLine("{");
                                        AppendVariablesString4.AppendLine(string.Format("foreach (XElement ChildEle in currele.Elements(\"{0}\"))", xele.Name));
                                        AppendVariablesString4.AppendLine("{");
                                        AppendVariablesString4.AppendLine(string.Format("{0}List.Add(ChildEle.Value);", ValidateString(xele.Name)));
                                        AppendVariablesString4.AppendLine("}");
                                        AppendVariablesString4.AppendLine("} catch (Exception)");
                                        AppendVariablesString4.AppendLine("{}");

                                        //Write toString() Function
                                        AppendVariablesString5.AppendLine(string.Format("String {0}_ClassString = String.Empty;", this.ValidateString(xele.Name)));
                                        AppendVariablesString5.AppendLine("try");
                                        AppendVariablesString5.AppendLine("{");
                                        AppendVariablesString5.AppendLine(string.Format("foreach (String lc in {0}List)", this.ValidateString(xele.Name)));
                                        AppendVariablesString5.AppendLine("{");
                                        AppendVariablesString5.AppendLine(string.Format("{0}_ClassString += \"<{1}>\" + System.Security.SecurityElement.Escape(lc) + \"</{1}>\";", this.ValidateString(xele.Name), xele.Name.LocalName));
                                        AppendVariablesString5.AppendLine("}");
                                        AppendVariablesString5.AppendLine("} catch (Exception)");
                                        AppendVariablesString5.AppendLine("{}");
                                        AppendVariablesString5.AppendLine("{}");
                                        ClassListIteratorString += string.Format("+ {0}_ClassString ", ValidateString(xele.Name));
                                    } else {
                                        if (EspressoMode) {
                                            ClassInfo.AppendLine("");
                                            ClassInfo.AppendLine("/// <summary>");
                                            // The doc comment joins EspressoHint with the
                                            // spaced-out element name, e.g. hint "The" with
                                            // OrderDate gives "The Order date".
                                            ClassInfo.AppendLine(string.Format("/// {0} {1}", EspressoHint, SeperateWords(ValidateString(xele.Name))));
                                            ClassInfo.AppendLine("/// </summary>");
                                            // The same spaced text is used as both Name and
                                            // Description of the Display attribute.
                                            ClassInfo.AppendLine(string.Format("[Display(Name = \"{0}\", Description = \"{0}\")]", SeperateWords(ValidateString(xele.Name))));
                                            ClassInfo.AppendLine("[DataType(DataType.Text)]");
                                        }
                                        // Every simple value is typed as String, whatever type the
                                        // schema declares.
                                        ClassInfo.AppendLine(string.Format("public String {0} ", this.ValidateString(xele.Name)) + "{get; set;}");

                                        // In Espresso mode without IncludeSerialization there is
                                        // no Xml getter and simple values are left out of
                                        // ClassListIteratorString. The whole ToString override is
                                        // also left out (see below).
                                        if (IncludeSerialization || !EspressoMode) {
                                            ClassInfo.AppendLine(string.Format("private String {0}Xml", this.ValidateString(xele.Name)));
                                            ClassInfo.AppendLine("{");
                                            ClassInfo.AppendLine("get {");
                                            ClassInfo.AppendLine(string.Format("if (!String.IsNullOrEmpty({0}))", ValidateString(xele.Name)));
                                            ClassInfo.AppendLine(string.Format("return \"<{1}><![CDATA[\" + {0} + \"]\" + \"]></{1}>\";", ValidateString(xele.Name), xele.Name.LocalName));
                                            ClassInfo.AppendLine("return \"\";");
                                            ClassInfo.AppendLine("}");
                                            ClassInfo.AppendLine("}");
                                        }

                                        //Write to XML
                                        string queryString = this.GetNodeQuery(xele) + ".Value;";

                                        if (FirstConstructor) {
                                            AppendVariablesString2.AppendLine("if (xDoc" + GetNodeQuery(xele) + " != null)");
                                            AppendVariablesString2.AppendLine(ValidateString(xele.Name) + " = xDoc" + queryString);
                                        }

                                        //Write to XElements
                                        AppendVariablesString4.AppendLine("if (currele.Element(\"" + xele.Name + "\") != null)");
                                        AppendVariablesString4.AppendLine(ValidateString(xele.Name) + " = currele.Element(\"" + xele.Name + "\").Value;");

                                        //To String 
                                        if (IncludeSerialization || !EspressoMode) {
                                            ClassListIteratorString += string.Format("+ {0}Xml ", this.ValidateString(xele.Name));
                                        }
                                    }
                                }
                            }
                        }
                    }

                    AppendVariablesString5.AppendLine(string.Format("if (!String.IsNullOrEmpty(\"\" {0}))", ClassListIteratorString));
                    AppendVariablesString5.AppendLine(string.Format("return \"<{0} \" {2} + \">\" {1} + \"</{0}>\";", element.Name.LocalName, ClassListIteratorString, AttributeIteratorString));
                    AppendVariablesString5.AppendLine("else");
                    if (!string.IsNullOrEmpty(AttributeIteratorString)) {
                        AppendVariablesString5.AppendLine(string.Format("return \"<{0} \" {1} + \"></{0}>\";", element.Name.LocalName, AttributeIteratorString));
                    } else {
                        AppendVariablesString5.AppendLine("return \"\";");
                    }
                    AppendVariablesString5.AppendLine("} catch (Exception) { " + string.Format("return \"<{0} \" {1} + \"></{0}>\"", element.Name.LocalName, AttributeIteratorString) + ";}");
                    AppendVariablesString5.AppendLine("}");

                    // In Espresso mode the root constructors record the exception message in
                    // ErrorMessage instead of discarding it. Nested classes still swallow
                    // exceptions silently.
                    if (EspressoMode && FirstConstructor) {
                        AppendVariablesString2.AppendLine("} catch (Exception ex)");
                        AppendVariablesString2.AppendLine("{");
                        AppendVariablesString2.AppendLine("ErrorMessage = ex.Message;");
                        AppendVariablesString2.AppendLine("}");
                        AppendVariablesString2.AppendLine("}");
                    } else {
                        AppendVariablesString2.AppendLine("} catch (Exception)");
                        AppendVariablesString2.AppendLine("{}");
                        AppendVariablesString2.AppendLine("}");
                    }

                    AppendVariablesString3.AppendLine("}");

                    if (EspressoMode && FirstConstructor) {
                        AppendVariablesString4.AppendLine("} catch (Exception ex)");
                        AppendVariablesString4.AppendLine("{");
                        AppendVariablesString4.AppendLine("ErrorMessage = ex.Message;");
                        AppendVariablesString4.AppendLine("}");
                        AppendVariablesString4.AppendLine("}");
                    } else {
                        AppendVariablesString4.AppendLine("} catch (Exception)");
                        AppendVariablesString4.AppendLine("{}");
                        AppendVariablesString4.AppendLine("}");
                    }

                    if (FirstConstructor) {
                        ClassInfo.Append(AppendVariablesString1.ToString());
                        ClassInfo.Append(AppendVariablesString2.ToString());
                        ClassInfo.Append(AppendVariablesString3.ToString());
                    } else {
                        ClassInfo.Append(AppendVariablesString1.ToString());
                        ClassInfo.Append(AppendVariablesString2.ToString());
                    }

                    ClassInfo.Append(AppendVariablesString4.ToString());

                    // In Espresso mode ToString is emitted only with IncludeSerialization. The
                    // non-Espresso classes are always ISerializable and their GetObjectData writes
                    // ToString, so there it is always emitted.
                    if (IncludeSerialization || !EspressoMode) {
                        ClassInfo.Append(AppendVariablesString5.ToString());
                    }

                    if (EspressoMode) {
                        if (FirstConstructor) {
                            // A literal placeholder token is written inside the root class, after
                            // its constructors. It is emitted only in Espresso mode and only for
                            // the root class.
                            ClassInfo.AppendLine("$griddetailclass$");
                        }
                    }

                    ClassInfo.AppendLine("}");

                    if (FirstConstructor) {
                        ClassInfo.Append(this.AdditionalClassesSB.ToString());
                    }

                    if (EspressoMode) {
                        // This rewrites the whole text, including the nested classes appended from
                        // AdditionalClassesSB. Every "_Class" suffix becomes "Model", e.g.
                        // Line_Class becomes LineModel. Any element name that itself contains
                        // "_Class" is rewritten too.
                        ClassInfo = ClassInfo.Replace("_Class", "Model");
                    }
                    return ClassInfo.ToString();
                } else {
                    return "";
                }

            } catch (Exception ex) {
                throw ex;
            }
        }
    }
}
