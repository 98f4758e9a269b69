/*
 * Wraps a Roslyn project and, on the first request for files or namespaces, builds a model of its
 * top-level types grouped by source file and by namespace. The constructor only registers the
 * project in the list it shares with the other projects, and the compilation is obtained once and
 * cached. createModel visits each syntax tree and gathers its top-level type declarations into an
 * SM_SourceFile. It then maps each of the file's namespace declarations to one SM_Namespace per
 * full name, which collects the declared types.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SourceModel
{
    /// <summary>
    /// One Roslyn project. Every project of a solution shares one list, so that types and methods
    /// resolve across projects. The model is built on first use.
    /// </summary>
    public class SM_Project : SM_SourceCodeArtifact
    {
        private Project project;
        private List<SM_Project> projectList;
        private Compilation compiledSource;
        private List<SM_SourceFile> sourceFileList;
        private List<SM_Namespace> namespaceList;

        public SM_Project(Project project, List<SM_Project> projectList)
        {
            this.project = project;
            this.projectList = projectList;
            this.name = project.Name;
            projectList.Add(this);
        }

        public Compilation GetcompiledSource
        {
            get
            {
                if (compiledSource == null)
                    compiledSource = project.GetCompilationAsync().Result;
                return compiledSource;
            }
        }

        public List<SM_Project> getAllProjectList()
        {
            return projectList;
        }

        public List<SM_SourceFile> getSourceFileList()
        {
            // Either getter builds both lists, since createModel assigns both before filling them.
            if (sourceFileList == null)
                createModel();
            return sourceFileList;
        }

        public List<SM_Namespace> getAllNamespaces()
        {
            if (namespaceList == null)
                createModel();
            return namespaceList;
        }

        private void createModel()
        {
            sourceFileList = new List<SM_SourceFile>();
            namespaceList = new List<SM_Namespace>();
            foreach (SyntaxTree tree in GetcompiledSource.SyntaxTrees)
            {
                // Top-level declarations only: the walk does not enter a type.
                SM_SourceFile sourceFile = null;
                // The predicate stops descent at a type, so Shape, IShape and Util in one file are
                // found, but a class nested inside Shape would not be.
                foreach (BaseTypeDeclarationSyntax typeDecl in tree.GetRoot().DescendantNodes(x => !(x is BaseTypeDeclarationSyntax)).OfType<BaseTypeDeclarationSyntax>())
                {
                    if (sourceFile == null)
                        sourceFile = new SM_SourceFile(this, typeDecl);
                    else
                        sourceFile.addTypeDeclarationSyntaxNode(typeDecl);
                }
                // A file without any type declaration gets no SM_SourceFile and adds no namespace.
                if (sourceFile == null)
                    continue;
                sourceFileList.Add(sourceFile);
                sourceFile.createImportedNamespaceList();
                List<SM_Namespace> nsForSourceFile = new List<SM_Namespace>();
                foreach (NamespaceDeclarationSyntax namespaceDecl in sourceFile.createNamespaceInfo())
                {
                    // Outer names come first: Flat nested in Geo gives Geo, Flat after Reverse,
                    // joined as Geo.Flat.
                    String nsName = String.Join(".", namespaceDecl.AncestorsAndSelf().OfType<NamespaceDeclarationSyntax>().Reverse().Select(x => x.Name.ToString()));
                    // Lookup by full name merges the declarations of one namespace from several
                    // files into one object.
                    SM_Namespace ns = namespaceList.Find(x => x.getName().Equals(nsName));
                    if (ns == null)
                    {
                        ns = new SM_Namespace(nsName, this);
                        namespaceList.Add(ns);
                    }
                    ns.addNamespaceDeclaration(namespaceDecl);
                    nsForSourceFile.Add(ns);
                }
                sourceFile.setNamespaceList(nsForSourceFile);
            }
        }
    }
}
