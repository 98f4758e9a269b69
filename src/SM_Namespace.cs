using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SourceModel
{
    /// <summary>
    /// One namespace of a project under its full dotted name, with the types declared directly
    /// inside it in every file.
    /// </summary>
    public class SM_Namespace : SM_SourceCodeArtifact
    {
        private SM_Project project;
        private List<SM_Type> typeList = new List<SM_Type>();

        internal SM_Namespace(String name, SM_Project project)
        {
            this.name = name;
            this.project = project;
        }

        internal void addNamespaceDeclaration(NamespaceDeclarationSyntax namespaceDecl)
        {
            foreach (BaseTypeDeclarationSyntax typeDecl in namespaceDecl.Members.OfType<BaseTypeDeclarationSyntax>())
                typeList.Add(new SM_Type(typeDecl, project));
        }

        public List<SM_Type> getAllTypes()
        {
            return typeList;
        }
    }
}
