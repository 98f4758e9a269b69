/*
 * xUnit tests that build SourceModel over in-memory Roslyn projects whose documents are also
 * written to a temporary folder. They check namespaces, types, members, modifiers, line counts,
 * type and base-type resolution, call binding and cross-project lookup. Two fixed sources serve
 * most tests: geoSource as written, and appSource converted to CRLF, which uses the Geo types.
 * Each test builds a fresh model through createModel, while HashTable stays shared across them.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// HashTable is one static table and the model is single-threaded.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SourceModel.Tests
{
    public class SM_ProjectTests
    {
        /// <summary>
        /// One folder serves the whole run. Each project writes its files there under its name and
        /// index, so projects with the same name overwrite the same paths.
        /// </summary>
        private static readonly string folder = Directory.CreateTempSubdirectory("sourcemodel").FullName;

        /// <summary>
        /// Shape covers the modifier combinations and four draw overloads, and Util sits in a
        /// nested namespace to test dotted names.
        /// </summary>
        private const string geoSource = @"using System;

namespace Geo
{
    public class Shape
    {
        protected internal int sides;
        private protected static readonly String label = ""s"";
        const int max = 9;
        public int[] points, corners;

        public void draw(int size) { }
        public void draw(String text) { }
        public void draw(int[] values) { }
        public void draw(int size, String text) { }
        public Shape copy() { return this; }
    }

    public interface IShape
    {
        int area();
    }

    namespace Flat
    {
        internal static class Util
        {
            static int twice(int x)
            {
                int y = x * 2;

                return y;
            }
        }
    }
}
";

        // Written with CRLF line endings.
        private const string appSource = @"using System;
using System.Collections.Generic;
using Geo;

namespace App
{
    class Square : Shape, IShape, IDisposable
    {
        Shape inner;
        int[] cells;

        public void paint(String text, Shape other)
        {
            int size = 3;
            int[] nums = null;
            List<int> list = new List<int>();
            draw(size);
            draw(text);
            draw(size, text);
            draw(nums);
            draw(cells);
            inner = other.copy();
            missing();
            Console.WriteLine(text);
        }

        public int area()
        {
            int a = 4;

            return a;
        }

        public void Dispose() { }
    }
}
";

        /// <summary>
        /// A Roslyn project in memory over files written to the temporary folder, which
        /// SM_SourceFile reads by their paths.
        /// </summary>
        private static Project createProject(Solution solution, string name, params string[] sources)
        {
            // The core library reference lets int, String and IDisposable bind to metadata types
            // outside the model.
            Project project = solution.AddProject(name, name, LanguageNames.CSharp)
                .AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location));
            for (int i = 0; i < sources.Length; i++)
            {
                string path = Path.Combine(folder, name + i + ".cs");
                File.WriteAllText(path, sources[i]);
                // AddDocument returns a document of a new snapshot, so project is replaced each
                // time to keep every added file.
                project = project.AddDocument(name + i + ".cs", sources[i], filePath: path).Project;
            }
            return project;
        }

        private static SM_Project createModel()
        {
            // Geo comes first, so Shapes0.cs holds geoSource and Shapes1.cs holds appSource.
            Project project = createProject(new AdhocWorkspace().CurrentSolution, "Shapes", geoSource, appSource.Replace("\n", "\r\n"));
            // A fresh list per model keeps the projects of other tests out of resolution.
            return new SM_Project(project, new List<SM_Project>());
        }

        private static SM_Type getType(SM_Project project, string nsName, string typeName)
        {
            // Looks up the namespace by its full dotted name, then the type by its simple name; an
            // absent namespace throws.
            return project.getAllNamespaces().Find(x => x.getName() == nsName).getAllTypes().Find(x => x.getName() == typeName);
        }

        private static T find<T>(List<T> artifacts, string name) where T : SM_SourceCodeArtifact
        {
            return artifacts.Find(x => x.getName() == name);
        }

        private static string describe(SM_Method method)
        {
            // Builds a signature from the parameters' primitive names, so draw(int size, String
            // text) gives draw(Int32,String).
            return method.getName() + "(" + String.Join(",", method.getParameterList().Select(x => x.getPrimitiveType())) + ")";
        }

        [Fact]
        public void modelsNamespacesTypesMethodsFieldsParametersAndLocals()
        {
            SM_Project project = createModel();
            // The names are sorted because namespace order follows the order in which files and
            // declarations are met.
            Assert.Equal(new[] { "App", "Geo", "Geo.Flat" }, project.getAllNamespaces().Select(x => x.getName()).OrderBy(x => x));
            // Util is not here: it belongs to Geo.Flat.
            Assert.Equal(new[] { "Shape", "IShape" }, project.getAllNamespaces().Find(x => x.getName() == "Geo").getAllTypes().Select(x => x.getName()));
            SM_Type square = getType(project, "App", "Square");
            Assert.Equal(new[] { "paint", "area", "Dispose" }, square.getMethodList().Select(x => x.getName()));
            // Fields follow declaration order, with points and corners as two entries of one
            // declaration.
            Assert.Equal(new[] { "sides", "label", "max", "points", "corners" }, getType(project, "Geo", "Shape").getFieldList().Select(x => x.getName()));
            SM_Method paint = find(square.getMethodList(), "paint");
            Assert.Equal(2, paint.getParameterCount());
            Assert.Equal(new[] { "text", "other" }, paint.getParameterList().Select(x => x.getName()));
            // Locals come in body order, one per declarator.
            Assert.Equal(new[] { "size", "nums", "list" }, paint.getLocalVars().Select(x => x.getName()));
            Assert.Same(square, paint.getClass());
        }

        [Fact]
        public void sourceFilesCountLinesListEachImportOnceAndSurviveAnUnreadableFile()
        {
            List<SM_SourceFile> files = createModel().getSourceFileList();
            Assert.Equal(2, files.Count);
            Assert.Equal(Path.Combine(folder, "Shapes0.cs"), files[0].getFilename());
            // The expected count is the number of LF-separated pieces, including the empty one
            // after the final newline.
            Assert.Equal(geoSource.Split('\n').Length, files[0].totalFileLOC);
            // Three top-level types in the file, and its one using directive is listed once.
            Assert.Equal(new[] { "System" }, files[0].getImportedNamespaceList());
            // Imports keep the order of the using directives.
            Assert.Equal(new[] { "System", "System.Collections.Generic", "Geo" }, files[1].getImportedNamespaceList());

            Project gone = createProject(new AdhocWorkspace().CurrentSolution, "Gone", "namespace G { class C { } }");
            // The document stays in the Roslyn project, but its file on disk is gone when the
            // model reads it.
            File.Delete(gone.Documents.First().FilePath);
            SM_SourceFile unreadable = new SM_Project(gone, new List<SM_Project>()).getSourceFileList()[0];
            // An unreadable file gives null content and zero lines rather than an exception.
            Assert.Null(unreadable.getFileContent());
            Assert.Equal(0, unreadable.totalFileLOC);
        }

        [Fact]
        public void modifiersFollowTheFixedAccessibilityOrder()
        {
            SM_Project project = createModel();
            SM_Type shape = getType(project, "Geo", "Shape");
            SM_Type util = getType(project, "Geo.Flat", "Util");
            Assert.Equal(Accessibility.Public, shape.getAccessibility());
            Assert.False(shape.isStatic());
            Assert.Equal(Accessibility.Internal, util.getAccessibility());
            Assert.True(util.isStatic());
            // twice has no access modifier, and this test pins it as Internal along with its
            // static flag.
            SM_Method twice = util.getMethodList()[0];
            Assert.Equal(Accessibility.Internal, twice.getAccessibility());
            Assert.True(twice.isStatic());
            // protected internal ends as Internal, private protected as Protected.
            Assert.Equal(Accessibility.Internal, find(shape.getFieldList(), "sides").getAccessibility());
            SM_Field label = find(shape.getFieldList(), "label");
            Assert.Equal(Accessibility.Protected, label.getAccessibility());
            // One field with private protected static readonly checks that the three flags are
            // read independently.
            Assert.True(label.isStatic() && label.isReadOnly() && !label.isConst());
            SM_Field max = find(shape.getFieldList(), "max");
            // max has only const, so readonly stays false, and its accessibility without a
            // modifier is expected as Internal.
            Assert.True(max.isConst() && !max.isReadOnly());
            Assert.Equal(Accessibility.Internal, max.getAccessibility());
        }

        [Fact]
        public void linesOfCodeCountTheBodyWithCrlfBlankLinesScrubbedAndNoBodyAsZero()
        {
            SM_Project project = createModel();
            // twice and area both have a five-line body with one blank line; the geoSource body is
            // expected as 5 and the CRLF appSource body as 4.
            Assert.Equal(5, getType(project, "Geo.Flat", "Util").getMethodList()[0].getLOC());
            Assert.Equal(4, find(getType(project, "App", "Square").getMethodList(), "area").getLOC());
            // IShape.area has no body, and a missing body counts as 0.
            Assert.Equal(0, getType(project, "Geo", "IShape").getMethodList()[0].getLOC());
        }

        [Fact]
        public void typesResolveToTheModelOrToPrimitivesAndFailuresAreCached()
        {
            SM_Project project = createModel();
            SM_Type shape = getType(project, "Geo", "Shape");
            SM_Type square = getType(project, "App", "Square");
            SM_Field inner = square.getFieldList()[0];
            Assert.False(inner.isFieldTypePrimitive());
            // A modeled type resolves to the same SM_Type object, not a copy.
            Assert.Same(shape, inner.getFieldType());
            SM_Method paint = find(square.getMethodList(), "paint");
            SM_Parameter text = paint.getParameterList()[0];
            Assert.True(text.isParameterTypePrimitive());
            // A type outside the model gives its metadata name: String, List for List<int>, and
            // Int32 for int.
            Assert.Equal("String", text.getPrimitiveType());
            Assert.Same(shape, paint.getParameterList()[1].getParameterType());
            SM_LocalVar list = find(paint.getLocalVars(), "list");
            Assert.True(list.isVarTypePrimitive());
            Assert.Equal("List", list.getVarPrimitiveType());
            Assert.Equal("Int32", find(paint.getLocalVars(), "size").getVarPrimitiveType());

            // An array type has no namespace: no type, and its node is cached as a failure.
            SM_Field points = find(shape.getFieldList(), "points");
            Assert.False(points.isFieldTypePrimitive());
            Assert.Null(points.getFieldType());
            // The first ArrayTypeSyntax of the first tree is the int[] of points, and the cache is
            // keyed by this node.
            SyntaxNode arrayType = project.GetcompiledSource.SyntaxTrees.First().GetRoot().DescendantNodes().OfType<ArrayTypeSyntax>().First();
            Assert.True(HashTable.query(arrayType));
        }

        [Fact]
        public void baseTypesOutsideTheModelAreLeftOutAndCached()
        {
            SM_Project project = createModel();
            SM_Type square = getType(project, "App", "Square");
            Assert.Equal(new[] { getType(project, "Geo", "Shape"), getType(project, "Geo", "IShape") }, square.getSuperTypes());
            // The last base type node of the app file is IDisposable, which resolves outside the
            // model.
            BaseTypeSyntax disposable = project.GetcompiledSource.SyntaxTrees.Last().GetRoot().DescendantNodes().OfType<BaseTypeSyntax>().Last();
            Assert.True(HashTable.query(disposable));
            // Shape has no base list, so it reports nothing, not object.
            Assert.Empty(getType(project, "Geo", "Shape").getSuperTypes());
        }

        [Fact]
        public void calledOverloadsAreNarrowedByCountThenArgumentTypesAndUnboundCallsLeftOut()
        {
            SM_Project project = createModel();
            // missing() binds to nothing and Console.WriteLine binds to a method outside the
            // model, so both are left out; other.copy() binds through the parameter's type.
            SM_Method paint = find(getType(project, "App", "Square").getMethodList(), "paint");
            // draw(nums) and draw(cells) have no matching argument type and falls back to the first of count one.
            Assert.Equal(new[] { "draw(Int32)", "draw(String)", "draw(Int32,String)", "copy()" }, paint.getCalledMethods().Select(describe));
        }

        [Fact]
        public void typesAndMethodsOfAnotherProjectInTheListResolve()
        {
            Project lib = createProject(new AdhocWorkspace().CurrentSolution, "Lib", "namespace Lib { public class Base { public int get() { return 1; } } }");
            // App references Lib and names Lib.Base by its full name.
            Project app = createProject(lib.Solution, "App", "namespace App { class Derived : Lib.Base { int use(Lib.Base b) { return b.get(); } } }")
                .AddProjectReference(new ProjectReference(lib.Id));
            List<SM_Project> projects = new List<SM_Project>();
            // lib is taken from app.Solution so that both models read the same snapshot, and both
            // join one list before any model is read.
            SM_Project libModel = new SM_Project(app.Solution.GetProject(lib.Id), projects);
            SM_Project appModel = new SM_Project(app, projects);
            SM_Type baseType = getType(libModel, "Lib", "Base");
            SM_Type derived = getType(appModel, "App", "Derived");
            Assert.Equal(new[] { baseType }, derived.getSuperTypes());
            SM_Method use = derived.getMethodList()[0];
            Assert.Same(baseType, use.getParameterList()[0].getParameterType());
            // b.get() binds to the method object of Lib's model.
            Assert.Equal(new[] { baseType.getMethodList()[0] }, use.getCalledMethods());
        }
    }
}
