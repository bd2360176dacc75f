// Stand-in for Xamarin.Forms.Build.Tasks (XamlG): the partial class of each .xaml with its x:Name fields and InitializeComponent().
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace Xamarin.Forms.Build
{
    [Generator(LanguageNames.CSharp)]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        const string X2009 = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string X2006 = "http://schemas.microsoft.com/winfx/2006/xaml";
        const string Forms = "http://xamarin.com/schemas/2014/forms";

        static readonly DiagnosticDescriptor BadXaml = new DiagnosticDescriptor("XFG001", "Invalid XAML", "{0}: {1}", "Xaml", DiagnosticSeverity.Warning, true);
        static readonly DiagnosticDescriptor DuplicateClass = new DiagnosticDescriptor("XFG002", "Duplicate x:Class", "{0}: x:Class '{1}' is already used by {2}; no code is generated for this file", "Xaml", DiagnosticSeverity.Warning, true);
        static readonly DiagnosticDescriptor MissingClass = new DiagnosticDescriptor("XFG003", "x:Class not found", "{0}: x:Class '{1}' is not declared in C#; no code is generated for this file", "Xaml", DiagnosticSeverity.Warning, true);

        // XAML namespaces mapped to CLR namespaces, as the libraries' XmlnsDefinition attributes do.
        internal static readonly Dictionary<string, string[]> UriNamespaces = new Dictionary<string, string[]>
        {
            [Forms] = new[] { "Xamarin.Forms", "Xamarin.Forms.Xaml", "Xamarin.Forms.Shapes" },
            ["http://prismlibrary.com"] = new[] { "Prism.Mvvm", "Prism.Behaviors", "Prism.Navigation.Xaml", "Prism.Xaml" },
            ["http://rotorgames.com"] = new[] { "Rg.Plugins.Popup.Pages", "Rg.Plugins.Popup.Animations" },
            ["http://xamarin.com/schemas/2020/toolkit"] = new[] { "Xamarin.CommunityToolkit.Effects", "Xamarin.CommunityToolkit.Converters",
                "Xamarin.CommunityToolkit.UI.Views", "Xamarin.CommunityToolkit.Behaviors", "Xamarin.CommunityToolkit.Extensions" },
        };

        sealed class XamlFile
        {
            public string Path, ResourceId, ClassName, Error;
            public (string Uri, string Local) Root;
            public List<(string Uri, string Local, (string Uri, string Local)[] TypeArgs, string Name)> Raw = new List<(string, string, (string, string)[], string)>();
        }

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider
                .Where(t => t.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Combine(context.AnalyzerConfigOptionsProvider)
                .Select((pair, ct) =>
                {
                    pair.Right.GlobalOptions.TryGetValue("build_property.projectdir", out var dir);
                    return Parse(pair.Left.Path, dir, pair.Left.GetText(ct)?.ToString());
                })
                .Collect();
            context.RegisterSourceOutput(files.Combine(context.CompilationProvider), (spc, pair) => Emit(spc, pair.Left, pair.Right));
        }

        static XamlFile Parse(string path, string projectDir, string text)
        {
            var file = new XamlFile { Path = path, ResourceId = RelativePath(path, projectDir) };
            if (text == null) return file;
            try
            {
                var doc = XDocument.Parse(text, LoadOptions.SetLineInfo);
                var root = doc.Root;
                file.ClassName = (string)root.Attribute(XName.Get("Class", X2009)) ?? (string)root.Attribute(XName.Get("Class", X2006));
                file.Root = (root.Name.NamespaceName, root.Name.LocalName);
                Collect(root, file, false);
            }
            catch (XmlException e)
            {
                file.Error = e.Message;
            }
            return file;
        }

        static void Collect(XElement element, XamlFile file, bool inTemplate)
        {
            var name = (string)element.Attribute(XName.Get("Name", X2009)) ?? (string)element.Attribute(XName.Get("Name", X2006));
            if (name != null && !inTemplate && !element.Name.LocalName.Contains('.'))
            {
                var args = ((string)element.Attribute(XName.Get("TypeArguments", X2009)) ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(a => a.Trim().Split(':')).Select(a => (((a.Length > 1 ? element.GetNamespaceOfPrefix(a[0]) : null) ?? element.GetDefaultNamespace()).NamespaceName, a[a.Length - 1]));
                file.Raw.Add((element.Name.NamespaceName, element.Name.LocalName, args.ToArray(), name));
            }
            var local = element.Name.LocalName;
            inTemplate |= element.Parent != null && (local == "DataTemplate" || local == "ControlTemplate") && element.Name.NamespaceName == Forms;
            foreach (var child in element.Elements())
                Collect(child, file, inTemplate);
        }

        internal static string RelativePath(string path, string projectDir)
        {
            var full = path.Replace('\\', '/');
            var dir = (projectDir ?? "").Replace('\\', '/');
            if (dir.Length > 0 && !dir.EndsWith("/")) dir += "/";
            return dir.Length > 0 && full.StartsWith(dir, StringComparison.Ordinal) ? full.Substring(dir.Length) : System.IO.Path.GetFileName(full);
        }

        static void Emit(SourceProductionContext spc, ImmutableArray<XamlFile> files, Compilation compilation)
        {
            var seen = new Dictionary<string, string>();
            var hints = new HashSet<string>();
            foreach (var file in files)
            {
                var location = Location.Create(file.Path, default, default);
                if (file.Error != null) { spc.ReportDiagnostic(Diagnostic.Create(BadXaml, location, file.Path, file.Error)); continue; }
                if (string.IsNullOrEmpty(file.ClassName)) continue;
                if (seen.TryGetValue(file.ClassName, out var first))
                {
                    spc.ReportDiagnostic(Diagnostic.Create(DuplicateClass, location, file.Path, file.ClassName, first));
                    continue;
                }
                seen[file.ClassName] = file.Path;
                var type = compilation.GetTypeByMetadataName(file.ClassName);
                if (type == null) { spc.ReportDiagnostic(Diagnostic.Create(MissingClass, location, file.Path, file.ClassName)); continue; }
                var dot = file.ClassName.LastIndexOf('.');
                var ns = dot < 0 ? null : file.ClassName.Substring(0, dot);
                var cls = file.ClassName.Substring(dot + 1);
                var sb = new StringBuilder("// <auto-generated/> from ").Append(file.ResourceId).Append("\n#pragma warning disable\n");
                sb.Append("[assembly: global::Xamarin.Forms.Xaml.XamlResourceId(").Append(Literal(file.ResourceId)).Append(", ")
                  .Append(Literal(file.ResourceId)).Append(", typeof(global::").Append(file.ClassName).Append("))]\n");
                var hasInit = type.GetMembers("InitializeComponent").Any(m => m.DeclaringSyntaxReferences.Length > 0);
                // As XamlG does, the root element's type is the base class, unless the code-behind names one.
                var baseClause = type.BaseType?.SpecialType == SpecialType.System_Object
                    ? " : " + ResolveType(compilation, file.Root.Uri, file.Root.Local, new (string, string)[0]) : "";
                if (!hasInit || baseClause.Length > 0)
                {
                    var fields = hasInit ? new List<(string Name, string Type)>() : file.Raw.Where(r => type.GetMembers(r.Name).Length == 0 && SyntaxFacts(r.Name))
                        .GroupBy(r => r.Name).Select(g => g.First())
                        .Select(r => (r.Name, Type: ResolveType(compilation, r.Uri, r.Local, r.TypeArgs))).ToList();
                    if (ns != null) sb.Append("namespace ").Append(ns).Append("\n{\n");
                    sb.Append("    partial class ").Append(cls).Append(baseClause).Append("\n    {\n");
                    foreach (var f in fields)
                        sb.Append("        private ").Append(f.Type).Append(" @").Append(f.Name).Append(";\n");
                    if (!hasInit)
                    {
                        sb.Append("\n        [global::System.CodeDom.Compiler.GeneratedCode(\"Xamarin.Forms.Build\", \"1.0\")]\n")
                          .Append("        private void InitializeComponent()\n        {\n")
                          .Append("            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(").Append(cls).Append("));\n");
                        foreach (var f in fields)
                            sb.Append("            @").Append(f.Name).Append(" = global::Xamarin.Forms.NameScopeExtensions.FindByName<").Append(f.Type)
                              .Append(">(this, ").Append(Literal(f.Name)).Append(");\n");
                        sb.Append("        }\n");
                    }
                    sb.Append("    }\n");
                    if (ns != null) sb.Append("}\n");
                }
                var hint = new string(file.ResourceId.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
                while (!hints.Add(hint)) hint += "_";
                spc.AddSource(hint + ".g.cs", SourceText.From(sb.ToString(), Encoding.UTF8));
            }
        }

        static bool SyntaxFacts(string name) => name.Length > 0 && (char.IsLetter(name[0]) || name[0] == '_') && name.All(c => char.IsLetterOrDigit(c) || c == '_');

        static string Literal(string s) => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

        static string ResolveType(Compilation compilation, string uri, string local, (string Uri, string Local)[] args)
        {
            var metadataName = args.Length > 0 ? local + "`" + args.Length : local;
            string[] namespaces;
            if (uri == X2009 || uri == X2006)
                return "global::System." + XTypeName(local);
            if (uri.StartsWith("clr-namespace:", StringComparison.Ordinal))
                namespaces = new[] { uri.Substring(14).Split(';')[0].Trim() };
            else if (!UriNamespaces.TryGetValue(uri, out namespaces))
                namespaces = new string[0];
            namespaces = namespaces.Concat(XmlnsDefinitions(compilation, uri)).ToArray();
            var found = namespaces.Select(n => compilation.GetTypeByMetadataName(n + "." + metadataName)).FirstOrDefault(t => t != null);
            var name = found != null ? found.ContainingNamespace.ToDisplayString() + "." + found.Name
                : (namespaces.Length > 0 ? namespaces[0] : "Xamarin.Forms") + "." + local;
            if (args.Length > 0)
                name += "<" + string.Join(", ", args.Select(a => ResolveType(compilation, a.Uri, a.Local, new (string, string)[0]))) + ">";
            return "global::" + name;
        }

        internal static string XTypeName(string local)
        {
            switch (local)
            {
                case "Array": return "Array";
                case "Decimal": case "TimeSpan": case "Uri": case "Object": case "String": case "Boolean": case "Char": case "Single": case "Double":
                case "Byte": case "SByte": case "Int16": case "Int32": case "Int64": case "UInt16": case "UInt32": case "UInt64": case "DateTime":
                    return local;
                default: return "Object";
            }
        }

        static IEnumerable<string> XmlnsDefinitions(Compilation compilation, string uri)
        {
            foreach (var assembly in compilation.SourceModule.ReferencedAssemblySymbols)
                foreach (var attribute in assembly.GetAttributes())
                    if (attribute.AttributeClass?.Name == "XmlnsDefinitionAttribute" && attribute.ConstructorArguments.Length >= 2
                        && attribute.ConstructorArguments[0].Value as string == uri && attribute.ConstructorArguments[1].Value is string ns)
                        yield return ns;
        }
    }
}
