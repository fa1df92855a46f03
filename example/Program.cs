using System;
using System.Collections.Generic;
using System.IO;

namespace AlraVel.Example {

    /// <summary>
    /// Builds a class library from a schema: Example.exe SchemaFile RootNodeName OutputDll
    /// </summary>
    public class Program {
        public static void Main(string[] args) {
            List<string> Messages = new XsdToClassGenerator().BuildClassLibrary(File.ReadAllText(args[0]), args[1], args[2]);
            foreach (string Message in Messages)
                Console.WriteLine(Message);
            if (Messages.Count == 0)
                Console.WriteLine(Path.GetFullPath(args[2]));
        }
    }
}
