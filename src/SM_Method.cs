/*
 * Models one method declaration. The constructor builds its parameters and every local declared
 * anywhere in its body, while line count and called methods are computed again from the stored
 * syntax on each call. The owning SM_Type and the shared SM_Project are kept so that call
 * resolution can search the model.
 */
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SourceModel
{
    /// <summary>
    /// A method declaration with its parameters and the local variables declared in its body.
    /// </summary>
    public class SM_Method : SM_SourceCodeArtifact
    {
        private MethodDeclarationSyntax methodDecl;
        private SM_Type type;
        private SM_Project project;
        private List<SM_Parameter> parameterList = new List<SM_Parameter>();
        private List<SM_LocalVar> localVarList = new List<SM_LocalVar>();

        internal SM_Method(MethodDeclarationSyntax methodDecl, SM_Type type, SM_Project project)
        {
            this.methodDecl = methodDecl;
            this.type = type;
            this.project = project;
            this.name = methodDecl.Identifier.ValueText;
            setAccessibility(methodDecl.Modifiers);
            setStaticModifier(methodDecl.Modifiers);
            foreach (ParameterSyntax parameter in methodDecl.ParameterList.Parameters)
                parameterList.Add(new SM_Parameter(parameter, project));
            // A method with no block body, such as an interface member or one written with =>,
            // gets no locals. The same null Body makes getLOC give 0 and getCalledMethods an empty
            // list.
            if (methodDecl.Body == null)
                return;
            // DescendantNodes reaches nested blocks and lambdas too, and each declarator is its
            // own local, so int a, b; gives two.
            foreach (LocalDeclarationStatementSyntax localDecl in methodDecl.Body.DescendantNodes().OfType<LocalDeclarationStatementSyntax>())
                foreach (VariableDeclaratorSyntax variable in localDecl.Declaration.Variables)
                    localVarList.Add(new SM_LocalVar(localDecl, variable, project));
        }

        public List<SM_Parameter> getParameterList()
        {
            return parameterList;
        }

        public int getParameterCount()
        {
            return parameterList.Count;
        }

        public List<SM_LocalVar> getLocalVars()
        {
            return localVarList;
        }

        public SM_Type getClass()
        {
            return type;
        }

        public int getLOC()
        {
            return countLOC(methodDecl.Body?.ToString());
        }

        /// <summary>
        /// Each modeled method that an invocation in the body binds to, once.
        /// </summary>
        public List<SM_Method> getCalledMethods()
        {
            List<SM_Method> calledMethods = new List<SM_Method>();
            if (methodDecl.Body == null)
                return calledMethods;
            foreach (InvocationExpressionSyntax invocation in methodDecl.Body.DescendantNodes().OfType<InvocationExpressionSyntax>())
            {
                SM_Method calledMethod = resolveMethodCall(invocation, project, this);
                // A repeated call is kept once, at the place of its first call: draw(size) and
                // then draw(nums), both binding to draw(int), give one entry.
                if (calledMethod != null && !calledMethods.Contains(calledMethod))
                    calledMethods.Add(calledMethod);
            }
            return calledMethods;
        }
    }
}
