/*
 * Loads one project through MSBuild and prints the source model of every project in its solution.
 * Main first constructs an SM_Project for each Roslyn project into one shared list, then walks
 * each project's files, namespaces and types. printType prints a type's fields, methods,
 * parameters, locals and called methods, and typeName turns each resolved type into a printable
 * name. Reading any part of a project's model builds that model on first use.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.MSBuild;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SourceModel.Example
{
    /// <summary>
    /// Opens a .csproj with MSBuildWorkspace and prints the model of every project of its solution:
    /// the opened project and the projects it references.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // With no argument there is no project to open, so only the usage line is printed.
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: dotnet run --project example -- <path to a .csproj>");
                return;
            }
            // Blocks until the project is loaded; its Solution holds the projects printed below.
            Project opened = MSBuildWorkspace.Create().OpenProjectAsync(args[0]).Result;
            List<SM_Project> projects = new List<SM_Project>();
            // The constructor adds each SM_Project to the shared list, so the result is not kept.
            // Every project is registered before any model is read, which lets lookups through the
            // list reach the others.
            foreach (Project project in opened.Solution.Projects)
                new SM_Project(project, projects);
            foreach (SM_Project project in projects)
            {
                Console.WriteLine("Project " + project.getName());
                foreach (SM_SourceFile file in project.getSourceFileList())
                    Console.WriteLine("  File " + file.getFilename() + ": " + file.totalFileLOC + " lines");
                // A namespace declared in several files is printed once, with the types of all of
                // them.
                foreach (SM_Namespace ns in project.getAllNamespaces())
                {
                    Console.WriteLine("  Namespace " + ns.getName());
                    foreach (SM_Type type in ns.getAllTypes())
                        printType(type);
                }
            }
        }

        private static void printType(SM_Type type)
        {
            // Base types that do not resolve to a modeled type are left out of this list.
            Console.WriteLine("    Type " + type.getName() + ": " + type.getAccessibility() + (type.isStatic() ? " static" : "")
                + ", base types: " + String.Join(", ", type.getSuperTypes().Select(x => x.getName())));
            foreach (SM_Field field in type.getFieldList())
                Console.WriteLine("      Field " + field.getName() + ": " + field.getAccessibility() + (field.isStatic() ? " static" : "")
                    + (field.isConst() ? " const" : "") + (field.isReadOnly() ? " readonly" : "")
                    + ", type " + typeName(field.isFieldTypePrimitive(), field.getFieldPrimitiveType(), field.getFieldType()));
            foreach (SM_Method method in type.getMethodList())
            {
                Console.WriteLine("      Method " + method.getName() + ": " + method.getAccessibility() + (method.isStatic() ? " static" : "")
                    + ", " + method.getLOC() + " lines of code");
                foreach (SM_Parameter parameter in method.getParameterList())
                    Console.WriteLine("        Parameter " + parameter.getName() + ": "
                        + typeName(parameter.isParameterTypePrimitive(), parameter.getPrimitiveType(), parameter.getParameterType()));
                foreach (SM_LocalVar localVar in method.getLocalVars())
                    Console.WriteLine("        Local " + localVar.getName() + ": "
                        + typeName(localVar.isVarTypePrimitive(), localVar.getVarPrimitiveType(), localVar.getVarType()));
                // Each called method appears once, and only when it binds to a method of a modeled
                // type.
                foreach (SM_Method called in method.getCalledMethods())
                    Console.WriteLine("        Calls " + called.getClass().getName() + "." + called.getName());
            }
        }

        /// <summary>
        /// A type outside the model by its name, a modeled type by its own, and "?" for one that
        /// did not resolve.
        /// </summary>
        private static string typeName(Boolean isPrimitive, String primitiveType, SM_Type type)
        {
            if (isPrimitive)
                return primitiveType;
            return type == null ? "?" : type.getName();
        }
    }
}
