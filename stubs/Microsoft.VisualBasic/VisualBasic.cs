// Stand-in for the Visual Basic runtime (Microsoft.VisualBasic.dll) of .NET Framework, which Debian's Mono
// does not ship and no package serves: the members CL.CyvaVio.Util calls (TextFieldParser reading
// delimited files, Strings.Left).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.VisualBasic
{
    public static class Strings
    {
        public static string Left(string str, int Length)
        {
            return str == null ? string.Empty : str.Substring(0, Math.Min(Length, str.Length));
        }
    }
}

namespace Microsoft.VisualBasic.FileIO
{
    public enum FieldType { Delimited, FixedWidth }

    /// <summary>Reads a delimited text file field by field: blank lines are skipped, fields are trimmed and may be enclosed in quotes.</summary>
    public class TextFieldParser : IDisposable
    {
        private readonly StreamReader reader;
        private string[] delimiters = new string[0];
        private string siguienteLinea;

        public TextFieldParser(string path)
        {
            reader = new StreamReader(path, Encoding.UTF8, true);
        }

        /// <summary>
        /// Set but never read: every line is split by delimiters, even with FixedWidth, which the
        /// library would read by column widths.
        /// </summary>
        public FieldType TextFieldType { get; set; }

        public void SetDelimiters(params string[] delimiters)
        {
            this.delimiters = delimiters;
        }

        public bool EndOfData
        {
            get
            {
                while (siguienteLinea == null && !reader.EndOfStream)
                {
                    string linea = reader.ReadLine();
                    if (linea.Trim().Length > 0)
                        siguienteLinea = linea;
                }
                return siguienteLinea == null;
            }
        }

        public string[] ReadFields()
        {
            if (EndOfData)
                return null;
            string linea = siguienteLinea;
            siguienteLinea = null;

            var campos = new List<string>();
            var campo = new StringBuilder();
            bool entreComillas = false;
            for (int i = 0; i < linea.Length; i++)
            {
                string delimitador = entreComillas ? null : Array.Find(delimiters, o => string.CompareOrdinal(linea, i, o, 0, o.Length) == 0);
                // An unclosed quote never raises MalformedLineException here as the library does;
                // the rest of the line joins the field.
                if (linea[i] == '"' && (entreComillas || campo.ToString().Trim().Length == 0))
                {
                    if (entreComillas && i + 1 < linea.Length && linea[i + 1] == '"')
                        campo.Append(linea[++i]);
                    else
                        entreComillas = !entreComillas;
                }
                else if (delimitador != null)
                {
                    campos.Add(campo.ToString().Trim());
                    campo.Clear();
                    i += delimitador.Length - 1;
                }
                else
                {
                    campo.Append(linea[i]);
                }
            }
            campos.Add(campo.ToString().Trim());
            return campos.ToArray();
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}
