/*
 * Represents one source file by grouping the type declarations of a single syntax tree. The
 * constructor takes the first declaration, reads the file from disk and counts its lines; later
 * declarations from the same file are added afterwards. createNamespaceInfo and
 * createImportedNamespaceList walk only the declarations added so far, so their results are
 * complete only after every declaration is added. The two processed flags start false and only
 * turn true, which lets the clone and line-count passes skip a file they have already handled.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SourceModel
{
    public class SM_SourceFile
    {
        private SM_Project project;
        private List<string> importedNamespaceList = new List<string>();
        private String fileName;
        private Microsoft.CodeAnalysis.SyntaxTree syntaxTree;
        private List<NamespaceDeclarationSyntax> namespaceDeclList;
        private List<SM_Namespace> namespaceList;
        private string fileContent;
        private Boolean isCloneProcessedFlag = false;
        private Boolean isLOCProcessedFlag = false;

        // A source file may contain more than one type of declarations, e.g., class, interface, enum etc.
        private List<BaseTypeDeclarationSyntax> typeDeclList = new List<BaseTypeDeclarationSyntax>();




        //added an attribute to the SM_SourceFile class in order to save the total number of lines of code
    
        public int totalFileLOC 
        { 
            get;
            set; 
        }


        public SM_SourceFile(SM_Project sM_Project, BaseTypeDeclarationSyntax typeDeclNode)
        {
            project = sM_Project;
            syntaxTree = typeDeclNode.SyntaxTree;
            fileName = typeDeclNode.SyntaxTree.FilePath;
            typeDeclList.Add(typeDeclNode);
            // The content is read before the line count because totalFileLOC is derived from it.
            // An unreadable file gives null content and a count of 0.
            fileContent = readFileContent();
            totalFileLOC = getFileLOC(fileContent);

        }

        public void addTypeDeclarationSyntaxNode(BaseTypeDeclarationSyntax node)
        {
            typeDeclList.Add(node);
        }
        private int getFileLOC(String fileContent)
        {
            // Unlike countLOC, blank lines are not merged here. The count is the number of \n
            // characters plus one, so "a\nb\n" counts 3.
            if (fileContent == null)
                return 0;
            string[] aLinesFromText = fileContent.Split('\n');
            return aLinesFromText.Length;
        }
        internal List<NamespaceDeclarationSyntax> createNamespaceInfo()
        {
            namespaceDeclList = new List<NamespaceDeclarationSyntax>();

            foreach (BaseTypeDeclarationSyntax typeSyntax in typeDeclList)
            {
                // Walks from each declaration up through every enclosing node, so a type inside
                // nested namespace blocks contributes each of them. The list is rebuilt on every
                // call, and a namespace shared by several types is added once.
                IEnumerable<SyntaxNode> nodes = typeSyntax.AncestorsAndSelf(true).Where(x => x.IsKind(SyntaxKind.NamespaceDeclaration));
                foreach (SyntaxNode node in nodes) // Might be more than one type declaration in a single source file
                {
                    NamespaceDeclarationSyntax namespaceDeclNode = (NamespaceDeclarationSyntax)node;
                    if (namespaceDeclList.Contains(namespaceDeclNode) == false)
                        namespaceDeclList.Add(namespaceDeclNode);
                }
            }
            return this.namespaceDeclList;
        }

        internal List<BaseTypeDeclarationSyntax> getTypeDeclarationNodes()
        {
            return this.typeDeclList;
        }

        /// <summary>
        /// Every declaration in the file scans the same whole tree; a name already in the list is
        /// skipped, so two types, or a second call, list each using directive once.
        /// </summary>
        internal List<String> createImportedNamespaceList()
        {
            // ToList runs the filter against the list as it stood before this AddRange, so the
            // check catches names added by earlier declarations or earlier calls. DescendantNodes
            // also reaches using directives nested inside namespace blocks.
            foreach (BaseTypeDeclarationSyntax typeSyntax in typeDeclList)
                importedNamespaceList.AddRange(typeSyntax.SyntaxTree.GetRoot().DescendantNodes().Where(x => x.IsKind(SyntaxKind.UsingDirective)).Cast<UsingDirectiveSyntax>().Select(x => x.Name.ToString()).Where(x => !importedNamespaceList.Contains(x)).ToList());
            return importedNamespaceList;
        }

        internal void setNamespaceList(List<SM_Namespace> nsForSourceFile)
        {
            namespaceList = nsForSourceFile;
        }

        public String getFilename()
        {
            return fileName;
        }

        internal SyntaxTree getSyntaxTree()
        {
            return syntaxTree;
        }

        internal IEnumerable<String> getImportedNamespaceList()
        {
            return importedNamespaceList;
        }

        internal string getFileContent()
        {
            return fileContent;
        }

        private string readFileContent()
        {
            // An IOException gives null content, and the reader is closed on both the normal and
            // the IOException path. Other exceptions leave this method and the constructor.
            System.IO.StreamReader sr = null;
            try
            {
                sr = new System.IO.StreamReader(this.fileName);
                string fileContent = sr.ReadToEnd();
                sr.Close();
                return fileContent;
            }
            catch (System.IO.IOException)
            {
                if (sr != null) sr.Close();
                return null;
            }
        }

        public bool isFileProcessedForCloneAnalysis()
        {
            return this.isCloneProcessedFlag;
        }
        public void setIsFileProcessedForCloneAnalysis()
        {
            this.isCloneProcessedFlag = true;
        }

        internal bool isFileProcessedForLOC()
        {
            return this.isLOCProcessedFlag;
        }

        internal void setIsFileProcessedForLOC()
        {
            this.isLOCProcessedFlag = true;
        }
    }
}
