/*
 * Models one type declaration. Its methods and fields are read from the direct members in the
 * constructor, while base types are resolved again through the project on each getSuperTypes call.
 * Only method and field declarations are taken, so constructors, properties and nested types get
 * no model here.
 */
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SourceModel
{
    /// <summary>
    /// A class, struct, interface, record or enum. Only the first four have methods and fields.
    /// </summary>
    public class SM_Type : SM_SourceCodeArtifact
    {
        private BaseTypeDeclarationSyntax typeDecl;
        private SM_Project project;
        private List<SM_Method> methodList = new List<SM_Method>();
        private List<SM_Field> fieldList = new List<SM_Field>();

        internal SM_Type(BaseTypeDeclarationSyntax typeDecl, SM_Project project)
        {
            this.typeDecl = typeDecl;
            this.project = project;
            this.name = typeDecl.Identifier.ValueText;
            setAccessibility(typeDecl.Modifiers);
            setStaticModifier(typeDecl.Modifiers);
            // An enum is a BaseTypeDeclarationSyntax but not a TypeDeclarationSyntax, so it keeps
            // empty lists.
            TypeDeclarationSyntax typeWithMembers = typeDecl as TypeDeclarationSyntax;
            if (typeWithMembers == null)
                return;
            foreach (MethodDeclarationSyntax methodDecl in typeWithMembers.Members.OfType<MethodDeclarationSyntax>())
                methodList.Add(new SM_Method(methodDecl, this, project));
            // There is one field per declarator: int[] points, corners; gives two fields that
            // share the declaration's modifiers and type.
            foreach (FieldDeclarationSyntax fieldDecl in typeWithMembers.Members.OfType<FieldDeclarationSyntax>())
                foreach (VariableDeclaratorSyntax variable in fieldDecl.Declaration.Variables)
                    fieldList.Add(new SM_Field(fieldDecl, variable, project));
        }

        public List<SM_Method> getMethodList()
        {
            return methodList;
        }

        public List<SM_Field> getFieldList()
        {
            return fieldList;
        }

        /// <summary>
        /// The modeled base class and interfaces; a base outside the model is left out.
        /// </summary>
        public List<SM_Type> getSuperTypes()
        {
            List<SM_Type> superTypes = new List<SM_Type>();
            // No base list means no base types, not even object.
            if (typeDecl.BaseList == null)
                return superTypes;
            foreach (BaseTypeSyntax baseTypeNode in typeDecl.BaseList.Types)
            {
                // For Square : Shape, IShape, IDisposable this keeps Shape and IShape and drops
                // IDisposable.
                SM_Type superType = resolveBaseType(baseTypeNode, project);
                if (superType != null)
                    superTypes.Add(superType);
            }
            return superTypes;
        }
    }
}
