using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;

namespace SourceModel
{
    /// <summary>
    /// One variable of a local declaration in a method body. Its type is resolved on the first
    /// getter call.
    /// </summary>
    public class SM_LocalVar : SM_SourceCodeArtifact
    {
        private LocalDeclarationStatementSyntax localDecl;
        private SM_Project project;
        private SM_TypeInfo typeInfo;

        internal SM_LocalVar(LocalDeclarationStatementSyntax localDecl, VariableDeclaratorSyntax variable, SM_Project project)
        {
            this.localDecl = localDecl;
            this.project = project;
            this.name = variable.Identifier.ValueText;
        }

        private SM_TypeInfo getTypeInfo()
        {
            // A failed resolution gives null, or an empty SM_TypeInfo the first time only.
            if (typeInfo == null)
                typeInfo = resolveType(localDecl.Declaration.Type, project) ?? new SM_TypeInfo();
            return typeInfo;
        }

        public Boolean isVarTypePrimitive()
        {
            return getTypeInfo().isPrimitive;
        }

        public String getVarPrimitiveType()
        {
            return getTypeInfo().primitiveType;
        }

        public SM_Type getVarType()
        {
            return getTypeInfo().type;
        }
    }
}
