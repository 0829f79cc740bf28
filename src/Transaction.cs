/*
 * Lets nested code open Revit transactions without knowing whether one is already open. All
 * instances share one static stack: the first instance to Start opens a real Revit Transaction on
 * the document, each later Start opens a SubTransaction inside it, and every instance records its
 * depth so Commit and RollBack must come in reverse order of Start. The base transaction gets a
 * TransactionWarningSwallower, and the static inCommit and inRollback flags tell it which
 * operation is running.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PlateDraw_Pxml
{
    public class Transaction : IDisposable
    {
        /// <summary>
        /// Process-wide state shared by every instance: the open base transaction, the open
        /// subtransactions with the innermost last, the document they work on, and stackTopIndex,
        /// the number of levels currently started.
        /// </summary>
        public class Data
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            public List<SubTransaction> subTransactions;

            [EditorBrowsable(EditorBrowsableState.Never)]
            public Autodesk.Revit.DB.Transaction baseTransaction;

            [EditorBrowsable(EditorBrowsableState.Never)]
            public Document document;

            [EditorBrowsable(EditorBrowsableState.Never)]
            public int stackTopIndex;
        }

        private static Data data;

        private static bool inRollback;

        private static bool inCommit;

        [EditorBrowsable(EditorBrowsableState.Never)]
        private int stackIndex = -1;

        [EditorBrowsable(EditorBrowsableState.Never)]
        private string name;

        /// <summary>
        /// The document is taken only while no base transaction is open, so a nested instance works
        /// on the outer instance's document whatever it is given.
        /// </summary>
        public Transaction(Document document, string name = "unnamed")
        {
            if (data == null)
            {
                data = new Data();
                data.stackTopIndex = 0;
                data.subTransactions = new List<SubTransaction>(8);
                data.baseTransaction = null;
                data.document = document;
            }
            else if (data.baseTransaction == null)
            {
                data.document = document;
            }
            this.name = name;
        }

        public TransactionStatus Commit()
        {
            if (data == null)
            {
                throw new InvalidOperationException("Commit() without Start()");
            }
            if (stackIndex == -1)
            {
                throw new InvalidOperationException("Commit() without Start()");
            }
            // Only the innermost started instance may finish. For example, outer Start makes depth
            // 1 and inner Start depth 2; an outer Commit now throws, the inner Commit drops the
            // top to 1 and commits the subtransaction, and the outer Commit then commits the base
            // transaction.
            if (stackIndex != data.stackTopIndex)
            {
                throw new InvalidOperationException("Commit() skipping nested Transaction");
            }
            data.stackTopIndex--;
            TransactionStatus result;
            // With no subtransactions left this instance holds the base level, so the real Revit
            // Transaction is committed and released, and the next Start opens a new one.
            if (data.subTransactions.Count == 0)
            {
                // The flag is set only for the duration of the call, so the failures preprocessor
                // can tell a commit from a rollback while Revit processes failures.
                inCommit = true;
                result = data.baseTransaction.Commit();
                inCommit = false;
                data.baseTransaction.Dispose();
                data.baseTransaction = null;
            }
            else
            {
                inCommit = true;
                result = data.subTransactions[data.subTransactions.Count - 1].Commit();
                inCommit = false;
                data.subTransactions[data.subTransactions.Count - 1].Dispose();
                data.subTransactions.RemoveAt(data.subTransactions.Count - 1);
            }
            stackIndex = -1;
            return result;
        }

        public TransactionStatus RollBack()
        {
            if (data == null)
            {
                throw new InvalidOperationException("RollBack() without Start()");
            }
            if (stackIndex == -1)
            {
                throw new InvalidOperationException("RollBack() without Start()");
            }
            if (stackIndex != data.stackTopIndex)
            {
                throw new InvalidOperationException("RollBack() skipping nested Transaction");
            }
            // Same depth checks and unwinding as Commit, but the innermost open level is rolled
            // back instead.
            data.stackTopIndex--;
            TransactionStatus result;
            if (data.subTransactions.Count == 0)
            {
                inRollback = true;
                result = data.baseTransaction.RollBack();
                inRollback = false;
                data.baseTransaction.Dispose();
                data.baseTransaction = null;
            }
            else
            {
                inRollback = true;
                result = data.subTransactions[data.subTransactions.Count - 1].RollBack();
                inRollback = false;
                data.subTransactions[data.subTransactions.Count - 1].Dispose();
                data.subTransactions.RemoveAt(data.subTransactions.Count - 1);
            }
            stackIndex = -1;
            return result;
        }

        /// <summary>
        /// Disposing a started instance rolls back its level. Cleanup then sees stackIndex -1 after
        /// RollBack and only clears the document, once no base transaction is open.
        /// </summary>
        public void Dispose()
        {
            if (stackIndex != -1)
            {
                RollBack();
                Cleanup();
            }
        }

        /// <summary>
        /// Clears the stored document once no base transaction is open, so the next constructor
        /// takes its own document. For an instance still started, it also releases that level
        /// without committing or rolling back, and releasing the base level drops the shared state
        /// entirely.
        /// </summary>
        private void Cleanup()
        {
            if (data == null)
            {
                return;
            }
            if (data.baseTransaction == null)
            {
                data.document = null;
            }
            if (stackIndex == -1)
            {
                return;
            }
            if (stackIndex != data.stackTopIndex)
            {
                throw new InvalidOperationException("Dispose() skipping nested Transaction");
            }
            data.stackTopIndex--;
            stackIndex = -1;
            if (data.subTransactions.Count == 0)
            {
                data.baseTransaction.Dispose();
                data.baseTransaction = null;
                data = null;
            }
            else
            {
                data.subTransactions[data.subTransactions.Count - 1].Dispose();
                data.subTransactions.RemoveAt(data.subTransactions.Count - 1);
            }
        }

        public TransactionStatus Start(bool eatBaseTransactionRollbackWarnings = true, bool eatBaseTransactionRollbackErrors = true, bool eatBaseTransactionCommitWarnings = true)
        {
            // Start needs the shared state made by the constructor; the depth is taken before
            // deciding which kind of transaction to open.
            data.stackTopIndex++;
            stackIndex = data.stackTopIndex;
            if (data.baseTransaction == null)
            {
                // Only the base transaction carries a name and failure handling options, so the
                // three flags take effect only here and a nested Start ignores them.
                data.baseTransaction = new Autodesk.Revit.DB.Transaction(data.document, name);
                FailureHandlingOptions failureHandlingOptions = data.baseTransaction.GetFailureHandlingOptions();
                failureHandlingOptions.SetFailuresPreprocessor(new TransactionWarningSwallower(eatBaseTransactionRollbackWarnings, eatBaseTransactionRollbackErrors, eatBaseTransactionCommitWarnings));
                data.baseTransaction.SetFailureHandlingOptions(failureHandlingOptions);
                return data.baseTransaction.Start();
            }
            SubTransaction subTransaction = new SubTransaction(data.document);
            data.subTransactions.Add(subTransaction);
            return data.subTransactions[data.subTransactions.Count - 1].Start();
        }

        /// <summary>
        /// The name takes effect only if this call opens the base transaction, and the swallower
        /// then gets all three flags set to true.
        /// </summary>
        public TransactionStatus Start(string name)
        {
            this.name = name;
            return Start();
        }

        public Autodesk.Revit.DB.Transaction getTransaction()
        {
            if (data != null)
            {
                return data.baseTransaction;
            }
            return null;
        }

        public SubTransaction getSubTransaction()
        {
            if (data != null && data.subTransactions.Count != 0)
            {
                return data.subTransactions[data.subTransactions.Count - 1];
            }
            return null;
        }

        public static bool IsProcessingRollback()
        {
            return inRollback;
        }

        public static bool IsProcessingCommit()
        {
            return inCommit;
        }

        /// <summary>
        /// True while a base transaction is open, at any depth.
        /// </summary>
        public static bool IsPending()
        {
            if (data != null)
            {
                return data.baseTransaction != null;
            }
            return false;
        }

        /// <summary>
        /// Unwinds every open level from the innermost subtransaction out to the base transaction,
        /// rolling each back and releasing it, then resets the depth to zero so the next Start
        /// opens a new base transaction.
        /// </summary>
        public static void RollbackPendingTransactions()
        {
            if (data == null || data.baseTransaction == null)
            {
                return;
            }
            if (data.subTransactions.Count > 0)
            {
                for (int i = data.subTransactions.Count - 1; i >= 0; i--)
                {
                    data.subTransactions[i].RollBack();
                    data.subTransactions[i].Dispose();
                }
                data.subTransactions.Clear();
            }
            data.baseTransaction.RollBack();
            data.baseTransaction.Dispose();
            data.baseTransaction = null;
            data.stackTopIndex = 0;
        }
    }
}
