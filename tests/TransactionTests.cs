/*
 * These tests cover the program's own Transaction wrapper, which nests on top of Revit's
 * transaction for a document read from a text model. A Transaction started while another is open
 * becomes its sub-level. The outer level cannot commit until the inner one has ended, and only the
 * outer commit completes the underlying Revit transaction.
 */
using System;
using System.IO;
using Autodesk.Revit.DB;
using Xunit;

namespace PlateDraw_Pxml.Tests
{
    /// <summary>Transaction.cs nests Revit transactions: levels end last in, first out.</summary>
    public class TransactionTests
    {
        static Document Open(string model)
        {
            // The model goes to a uniquely named temp file that is removed after opening.
            string file = Path.Combine(Path.GetTempPath(), "transactiontests_" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, model);
            Document document = new Autodesk.Revit.ApplicationServices.Application("2017").OpenDocumentFile(file);
            File.Delete(file);
            return document;
        }

        [Fact]
        public void NestedLevelsEndInOrderAndTheOuterOneCannotSkipTheInner()
        {
            // This model has two levels, with element ids 1 and 2.
            Document document = Open("level 1 name=L0 elevation=0\nlevel 2 name=L1 elevation=10\n");

            Transaction outer = new Transaction(document, "outer");
            Assert.Equal(TransactionStatus.Started, outer.Start());
            Transaction inner = new Transaction(document, "inner");
            Assert.Equal(TransactionStatus.Started, inner.Start());
            // Because outer is still open, inner is registered as its sub-level.
            Assert.NotNull(inner.getSubTransaction());
            document.Delete(new ElementId(2));

            // The outer level may not commit while inner is still started.
            InvalidOperationException skipped = Assert.Throws<InvalidOperationException>(() => outer.Commit());
            Assert.Equal("Commit() skipping nested Transaction", skipped.Message);

            Assert.Equal(TransactionStatus.Committed, inner.Commit());
            Assert.Null(outer.getSubTransaction());
            // The Revit transaction is captured first so its status can be checked after the outer
            // commit.
            Autodesk.Revit.DB.Transaction baseTransaction = outer.getTransaction();
            Assert.Equal(TransactionStatus.Committed, outer.Commit());
            Assert.Equal(TransactionStatus.Committed, baseTransaction.GetStatus());
            // The deletion made inside the inner level persists, and element 1 is untouched.
            Assert.Null(document.GetElement(new ElementId(2)));
            Assert.NotNull(document.GetElement(new ElementId(1)));
        }

        [Fact]
        public void DisposingAStartedNestedLevelLeavesTheNextNestedStartWorking()
        {
            Document document = Open("level 1 name=L0 elevation=0\n");

            Transaction outer = new Transaction(document, "outer");
            outer.Start();
            // Inner is disposed while still started, and the next nested start must still succeed.
            using (Transaction inner = new Transaction(document, "inner"))
                inner.Start();
            Transaction next = new Transaction(document, "next");
            Assert.Equal(TransactionStatus.Started, next.Start());
            Assert.Equal(TransactionStatus.Committed, next.Commit());
            Assert.Equal(TransactionStatus.Committed, outer.Commit());
        }
    }
}
