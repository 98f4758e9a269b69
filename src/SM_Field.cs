using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;

namespace SourceModel
{
    /// <summary>
    /// One variable of a field declaration. Its type is resolved on the first getter call.
    /// </summary>
    public class SM_Field : SM_SourceCodeArtifact
    {
        private FieldDeclarationSyntax fieldDecl;
        private SM_Project project;
        private SM_TypeInfo typeInfo;

        internal SM_Field(FieldDeclarationSyntax fieldDecl, VariableDeclaratorSyntax variable, SM_Project project)
        {
            this.fieldDecl = fieldDecl;
            this.project = project;
            this.name = variable.Identifier.ValueText;
            setAccessibility(fieldDecl.Modifiers);
            setStaticModifier(fieldDecl.Modifiers);
            setConstModifier(fieldDecl.Modifiers);
            setReadOnlyModifier(fieldDecl.Modifiers);
        }

        private SM_TypeInfo getTypeInfo()
        {
            // A failed resolution gives null, or an empty SM_TypeInfo the first time only.
            if (typeInfo == null)
                typeInfo = resolveType(fieldDecl.Declaration.Type, project) ?? new SM_TypeInfo();
            return typeInfo;
        }

        public Boolean isFieldTypePrimitive()
        {
            return getTypeInfo().isPrimitive;
        }

        public String getFieldPrimitiveType()
        {
            return getTypeInfo().primitiveType;
        }

        public SM_Type getFieldType()
        {
            return getTypeInfo().type;
        }
    }
}
