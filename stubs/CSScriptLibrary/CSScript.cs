// Ersatz für das Paket CS-Script (CSScriptLibrary), das die Paketquelle nicht anbietet: übersetzt
// C#-Code mit Roslyn gegen die Assemblies des laufenden Programms. Fehler kommen als
// csscript.CompilerException mit einer CompilerErrorCollection in Data["Errors"].
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace CSScriptLibrary
{
    public enum EvaluatorEngine
    {
        CodeDom
    }

    public class EvaluatorConfiguration
    {
        /// <summary>
        /// Engine is only stored, and nothing in this stub reads it, so LoadCode compiles the same
        /// way whatever is set; in CS-Script the configured engine selects the compiler that
        /// CSScript.Evaluator uses.
        /// </summary>
        public EvaluatorEngine Engine { get; set; }
    }

    public static class CSScript
    {
        public static EvaluatorConfiguration EvaluatorConfig { get; } = new EvaluatorConfiguration();

        public static Evaluator Evaluator { get; } = new Evaluator();
    }

    public class Evaluator
    {
        /// <summary>
        /// Übersetzt den Code, lädt die Assembly und gibt eine Instanz ihrer ersten öffentlichen Klasse zurück.
        /// </summary>
        public object LoadCode(string code)
        {
            var compilation = CSharpCompilation.Create("Script" + Guid.NewGuid().ToString("N"),
                new[] { CSharpSyntaxTree.ParseText(code) }, Referenzen(),
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

            using (var stream = new MemoryStream())
            {
                var ergebnis = compilation.Emit(stream);
                if (!ergebnis.Success)
                {
                    var errors = new CompilerErrorCollection();
                    foreach (var d in ergebnis.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error))
                    {
                        var position = d.Location.GetLineSpan().StartLinePosition;
                        errors.Add(new CompilerError("", position.Line + 1, position.Character + 1, d.Id, d.GetMessage()));
                    }
                    var exception = new csscript.CompilerException(string.Join(Environment.NewLine, errors.Cast<CompilerError>().Select(e => e.ToString())));
                    exception.Data["Errors"] = errors;
                    throw exception;
                }
                var assembly = Assembly.Load(stream.ToArray());
                var typ = assembly.GetExportedTypes().FirstOrDefault(t => t.IsClass && !t.IsAbstract);
                return typ == null ? null : Activator.CreateInstance(typ);
            }
        }

        /// <summary>
        /// Die geladenen Assemblies und die Assemblies im Programmordner, jede nur einmal.
        /// </summary>
        private static IEnumerable<MetadataReference> Referenzen()
        {
            var pfade = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
                .Select(a => a.Location)
                .Concat(Directory.GetFiles(AppContext.BaseDirectory, "*.dll").Where(IstAssembly));
            return pfade.GroupBy(p => Path.GetFileName(p), StringComparer.OrdinalIgnoreCase)
                .Select(g => MetadataReference.CreateFromFile(g.First()));
        }

        private static bool IstAssembly(string pfad)
        {
            try
            {
                AssemblyName.GetAssemblyName(pfad);
                return true;
            }
            catch (BadImageFormatException)
            {
                return false;
            }
        }
    }
}

namespace csscript
{
    public class CompilerException : Exception
    {
        public CompilerException(string message) : base(message)
        {
        }
    }
}
