/*
 * Base for model elements built from Roslyn syntax. It records a name, an accessibility and
 * static, const and readonly flags read from modifier tokens, counts lines, and maps syntax nodes
 * to model objects. The resolve methods ask the project's compiled semantic model for a symbol and
 * take its name and namespace. They hand these to searchType, which looks in the owning project
 * first, then in every project, and caches each hit in a per-instance dictionary. A method call is
 * narrowed within the found type by name, then by argument count, then by argument type names
 * gathered from the calling method. Nodes that fail to resolve are passed to HashTable.add, and a
 * node that HashTable.query reports returns null without another lookup.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.MSBuild;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SourceModel
{
    public abstract class SM_SourceCodeArtifact
    {
        protected string name;
        protected Accessibility accessibility;
        protected Boolean isStaticFlag;
        protected Boolean isConstFlag;
        protected Boolean isReadOnlyFlag;
        /// <summary>
        /// Cache for searchType, keyed by type name, namespace and project name. Only found types
        /// are stored, so a miss rescans every time. Because the field belongs to each instance,
        /// every artifact starts with an empty cache.
        /// </summary>
        private Dictionary<Tuple<String, String, String>, SM_Type> typeHashTable = new Dictionary<Tuple<String, String, String>, SM_Type>();

        public string getName()
        {
            return this.name;
        }

        public Accessibility getAccessibility()
        {
            return this.accessibility;
        }
        protected void setAccessibility(SyntaxTokenList entityModifiers)
        {
            // Starts at Internal, the value kept when no access keyword is written. Each later
            // check overwrites the earlier ones, so the last matching keyword in this order wins:
            // "protected internal" ends as Internal and "private protected" as Protected.
            this.accessibility = Accessibility.Internal;
            if (entityModifiers.Any(SyntaxKind.PrivateKeyword))
                this.accessibility = Accessibility.Private;
            if (entityModifiers.Any(SyntaxKind.PublicKeyword))
                this.accessibility = Accessibility.Public;
            if (entityModifiers.Any(SyntaxKind.ProtectedKeyword))
                this.accessibility = Accessibility.Protected;
            if (entityModifiers.Any(SyntaxKind.InternalKeyword))
                this.accessibility = Accessibility.Internal;
        }

        protected void setStaticModifier(SyntaxTokenList entityModifiers)
        {
            if (entityModifiers.Any(SyntaxKind.StaticKeyword))
                this.isStaticFlag = true;
            else
                this.isStaticFlag = false;
        }

        protected void setConstModifier(SyntaxTokenList entityModifiers)
        {
            if (entityModifiers.Any(SyntaxKind.ConstKeyword))
                this.isConstFlag = true;
            else
                this.isConstFlag = false;
        }

        protected void setReadOnlyModifier(SyntaxTokenList entityModifiers)
        {
            if (entityModifiers.Any(SyntaxKind.ReadOnlyKeyword))
                this.isReadOnlyFlag = true;
            else
                this.isReadOnlyFlag = false;
        }

        public Boolean isStatic()
        {
            return this.isStaticFlag;
        }

        public Boolean isConst()
        {
            return this.isConstFlag;
        }

        public Boolean isReadOnly()
        {
            return this.isReadOnlyFlag;
        }
        protected int countLOC(String text)
        {
            // Null counts as zero lines. Otherwise the result is the number of \n characters plus
            // one, after a single non-overlapping pass that turns each \r\n\r\n into \r\n. For
            // example, "a\r\n\r\nb" becomes "a\r\nb" and counts 2, an empty string counts 1, and a
            // trailing newline adds an empty last element. Text with bare \n line ends is not
            // changed by the replace.
            if (text == null)
                return 0;
            // Scrub multiple empty lines to a single empty line.
            var t = text.Replace("\r\n\r\n", "\r\n");
            // Now split the text into lines.
            var _LOC = t.Split(new[] { "\n" }, StringSplitOptions.None);
            return _LOC.Length;
        }

        protected SM_Method resolveMethodCall(InvocationExpressionSyntax invNode, SM_Project project, SM_Method callerMethod)
        {
            Debug.Assert(invNode != null);
            Debug.Assert(project != null);
            Debug.Assert(callerMethod != null);
            // The semantic model is built for the invocation's own syntax tree from the project's
            // compilation. An invocation with no type, or with no single bound symbol (as when
            // Roslyn cannot pick an overload), gives null.
            Microsoft.CodeAnalysis.SemanticModel model = project.GetcompiledSource.GetSemanticModel(invNode.SyntaxTree);
            Microsoft.CodeAnalysis.ITypeSymbol ts = model.GetTypeInfo(invNode).Type;
            if (ts != null)
            {
                if (model.GetSymbolInfo(invNode).Symbol == null)
                    return null;
                string methodName = model.GetSymbolInfo(invNode).Symbol.Name;
                string typeName = model.GetSymbolInfo(invNode).Symbol.ContainingType.Name;
                string typeNs = model.GetSymbolInfo(invNode).Symbol.ContainingNamespace.OriginalDefinition.ToDisplayString();
                if (methodName != null && typeName != null && typeNs != null)
                {
                    // The containing type is looked up by simple name and namespace text, so a
                    // method on a type outside every modeled project gives null here.
                    SM_Type typeObj = searchType(typeName, typeNs, project);
                    if (typeObj != null)
                    {
                        return this.searchMethod(typeObj, methodName, invNode, callerMethod);
                    }
                }
            }
            return null;
        }

        private SM_Method searchMethod(SM_Type typeObj, string name, InvocationExpressionSyntax invNode, SM_Method callerMethod)
        {
            // A single name match is returned without looking at the arguments, and no match
            // leaves the call unresolved.
            List<SM_Method> methodList = getMethodsByName(typeObj, name);
            if (methodList.Count == 1)
                return methodList[0];
            else
            if (methodList.Count > 1)
            {
                return this.searchMethodByParameter(methodList, invNode, callerMethod);
            }
            return null;
        }

        private SM_Method searchMethodByParameter(List<SM_Method> methodList, InvocationExpressionSyntax invNode, SM_Method callerMethod)
        {
            // Overloads are narrowed first by argument count, and a lone survivor is returned
            // directly.
            List<SM_Method> filteredMethodList = this.filterByParameterCount(methodList, invNode);

            if (filteredMethodList.Count == 1)
                return filteredMethodList[0];
            else
            {
                if (filteredMethodList.Count > 1)
                {
                    // A candidate is accepted when each of its parameter type names appears
                    // somewhere in argTypes; order and repetition are not compared. For a call
                    // f(x, y) with an int local x and a string parameter y, both f(int, string)
                    // and f(string, int) pass, and the earlier one in the list wins. A candidate
                    // with no parameters passes at once.
                    List<String> argTypes = getArgTypeList(invNode.ArgumentList.Arguments, callerMethod);
                    foreach (SM_Method candidateMethod in filteredMethodList)
                    {
                        bool found = true;
                        foreach (SM_Parameter param in candidateMethod.getParameterList())
                        {
                            String t;
                            if (param.isParameterTypePrimitive())
                                t = param.getPrimitiveType();
                            else if (param.getParameterType() != null)
                                t = param.getParameterType().name;
                            else
                                t = null;
                            if (!argTypes.Contains(t))
                            {
                                found = false;
                                break;
                            }
                        }
                        if (found)
                            return candidateMethod;
                    }
                }
                // When no candidate's types all match, the first one with the right count is
                // returned. The result is null only if no overload had that count.
                if (filteredMethodList.Count > 0)
                    return filteredMethodList[0];
                else
                    return null;
            }
        }

        //this method might be buggy, because not every method call has an argument as a ID-Identifier or as a variable.
        private List<String> getArgTypeList(SeparatedSyntaxList<ArgumentSyntax> arguments, SM_Method callerMethod)
        {
            // Each argument's source text is compared with the caller's local variable names, then
            // its parameter names, then the field names of the caller's class. Each of the three
            // loops adds at most one type name, so one argument can add up to three entries. An
            // argument matching nothing, such as a literal or a member access, adds none, so the
            // list need not line up position by position with the arguments.
            var argTypeList = new List<String>();

            foreach(var arg in arguments)
            {
                foreach (SM_LocalVar lVar in callerMethod.getLocalVars())
                    if (lVar.name.Equals(arg.ToString()))
                    {
                        if (lVar.isVarTypePrimitive())
                            argTypeList.Add(lVar.getVarPrimitiveType());
                        else if (lVar.getVarType() != null)
                            argTypeList.Add(lVar.getVarType().name);
                        break;
                    }
                foreach (SM_Parameter param in callerMethod.getParameterList())
                    if (param.name.Equals(arg.ToString()))
                    {
                        if (param.isParameterTypePrimitive())
                            argTypeList.Add(param.getPrimitiveType());
                        else if (param.getParameterType() != null)
                            argTypeList.Add(param.getParameterType().name);
                        break;
                    }
                foreach (SM_Field field in callerMethod.getClass().getFieldList())
                    if (field.name.Equals(arg.ToString()))
                    {
                        if (field.isFieldTypePrimitive())
                            argTypeList.Add(field.getFieldPrimitiveType());
                        else if (field.getFieldType() != null)
                            argTypeList.Add(field.getFieldType().name);
                        break;
                    }

            }
            return argTypeList;
        }

        private List<SM_Method> filterByParameterCount(List<SM_Method> methodList, InvocationExpressionSyntax invNode)
        {
            // Keeps only methods whose declared parameter count equals the number of arguments
            // written at the call. The order of methodList is kept, and that order decides the
            // fallback in searchMethodByParameter.
            List<SM_Method> filteredMethodList = new List<SM_Method>();
            foreach (SM_Method method in methodList)
                if (method.getParameterCount() == invNode.ArgumentList.Arguments.Count)
                    filteredMethodList.Add(method);
            return filteredMethodList;
        }

        private List<SM_Method> getMethodsByName(SM_Type typeObj, string name)
        {
            // Compares names exactly and case-sensitively over the type's own method list, keeping
            // that list's order.
            List<SM_Method> methodList = new List<SM_Method>();
            foreach (SM_Method method in typeObj.getMethodList())
                if (method.name.Equals(name))
                    methodList.Add(method);
            return methodList;
        }

        protected SM_Type resolveBaseType(BaseTypeSyntax node, SM_Project project)
        {
            Debug.Assert(node != null);
            Debug.Assert(project != null);
            // A node already reported by HashTable.query returns null before any semantic model is
            // built. Below, the node is recorded whenever no model type is found.
            if (HashTable.query(node))
                return null;
            Microsoft.CodeAnalysis.SemanticModel model = project.GetcompiledSource.GetSemanticModel(node.SyntaxTree);
            Microsoft.CodeAnalysis.ITypeSymbol baseType = model.GetTypeInfo(node.Type).Type;
            SM_Type typeObj = null;
            if (baseType != null)
            {
                // The symbol's simple name, which carries no type arguments, and its namespace
                // text are matched against the model.
                typeObj = searchType(baseType.Name, baseType.ContainingNamespace.OriginalDefinition.ToDisplayString(), project);
            }

            if (typeObj == null)
                HashTable.add(node, null);
            return typeObj;
        }

        protected SM_TypeInfo resolveType(SyntaxNode node, SM_Project project)
        {
            Debug.Assert(node != null);
            Debug.Assert(project != null);

            string typeName = null;
            string typeNS = null;

            if (HashTable.query(node))
                return null;

            Microsoft.CodeAnalysis.SemanticModel model = project.GetcompiledSource.GetSemanticModel(node.SyntaxTree);
            Microsoft.CodeAnalysis.ITypeSymbol ts = model.GetTypeInfo(node).Type;
            SM_TypeInfo type_result = new SM_TypeInfo();
            // There are three outcomes. A type found in the model sets type and clears
            // isPrimitive. A type with a namespace but outside the model, for example
            // System.String, is marked primitive with its name and namespace, so "primitive" here
            // means any unmodeled type. A type with no containing namespace returns null.
            if (ts != null)
            {
                typeName = ts.Name;
                if (ts.ContainingNamespace != null)
                {
                    typeNS = ts.ContainingNamespace.OriginalDefinition.ToDisplayString();
                    SM_Type typeObj = searchType(typeName, typeNS, project);
                    if (typeObj != null)
                    {
                        type_result.type = typeObj;
                        type_result.isPrimitive = false;
                    }
                    else
                    {
                        type_result.isPrimitive = true;
                        type_result.primitiveType = typeName;
                        type_result.primitiveNS = typeNS;
                    }
                }
                else
                {
                    HashTable.add(node, null);
                    return null;
                }
            }
            // When Roslyn gives no type at all, the node is recorded, yet an SM_TypeInfo with
            // default field values is returned instead of null.
            if (ts == null)
                HashTable.add(node, null);
            return type_result;
        }

        private SM_Type searchType(string typeName, string typeNs, SM_Project project)
        {
            if (typeNs == null || typeName == null)
                return null;
            // Checks the cache for this project first. On a miss it scans every namespace whose
            // name equals typeNs, moving on past same-named namespaces that lack the type, and
            // caches the first name match.
            Tuple<string, string, string> type_key = new Tuple<string, string, string>(typeName, typeNs, project.name);
            if (typeHashTable.ContainsKey(type_key))
                return typeHashTable[type_key];
            else
            {
                foreach (SM_Namespace ns in project.getAllNamespaces()) //Find in he same project
                {
                    if (ns.name.Equals(typeNs))
                    {
                        foreach (SM_Type type in ns.getAllTypes())
                            if (type.name.Equals(typeName))
                            {
                                typeHashTable.Add(new Tuple<string, string, string>(type.getName(), ns.getName(), project.name), type);
                                return type;
                            }
                    }
                }
                // Types not found locally go to the all-projects search, whose hits are cached
                // under the project that owns them. A later lookup from this project misses the
                // first cache check and reaches such a type through that search's per-project key.
                return searchTypeInAllProjects(typeName, typeNs, project);
            }
        }

        private SM_Type searchTypeInAllProjects(string typeName, string typeNs, SM_Project project)
        {
            // Projects are tried in getAllProjectList order, and the first project holding a
            // matching namespace and type name wins.
            foreach (SM_Project p in project.getAllProjectList()) //Find in all the projects; might be std lib object
            {
                Tuple<string, string, string> type_key = new Tuple<string, string, string>(typeName, typeNs, p.name);
                if (typeHashTable.ContainsKey(type_key))
                    return typeHashTable[type_key];
                foreach (SM_Namespace ns in p.getAllNamespaces())
                {
                    if (ns.name.Equals(typeNs))
                    {
                        foreach (SM_Type type in ns.getAllTypes())
                            if (type.name.Equals(typeName))
                            {
                                typeHashTable.Add(new Tuple<string, string, string>(type.getName(), ns.getName(), p.name), type);
                                return type;
                            }
                    }
                }
            }
            return null;
        }
    }
}
