// Stand-in for Revit's API (RevitAPI.dll): transactions, sub-transactions, transaction groups and failure handling.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed }

    public enum FailureProcessingResult { Continue, ProceedWithRollBack }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureHandlingOptions
    {
        internal FailureHandlingOptions() { }
        internal IFailuresPreprocessor preprocessor;
        internal bool clearAfterRollback;
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { this.preprocessor = preprocessor; return this; }
        public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback) { this.clearAfterRollback = clearAfterRollback; return this; }
    }

    public class FailureMessageAccessor
    {
        internal FailureMessageAccessor(bool isWarning) { IsWarning = isWarning; }
        internal bool IsWarning { get; }
    }

    /// <summary>The failures of one transaction end; the stand-in raises none itself.</summary>
    public class FailuresAccessor
    {
        private List<FailureMessageAccessor> messages;
        private FailureHandlingOptions options;

        internal FailuresAccessor(List<FailureMessageAccessor> messages, FailureHandlingOptions options)
        {
            this.messages = messages;
            this.options = options;
        }

        public List<FailureMessageAccessor> GetFailureMessages() { return messages.ToList(); }
        public void DeleteAllWarnings() { messages.RemoveAll(m => m.IsWarning); }
        public FailureHandlingOptions GetFailureHandlingOptions() { return options; }
        public void SetFailureHandlingOptions(FailureHandlingOptions options) { this.options = options; }
    }

    /// <summary>Shared part of the three kinds: a rollback puts back the document's elements as they were at Start.</summary>
    public abstract class TransactionBase : IDisposable
    {
        protected Document document;
        protected Dictionary<int, Element> snapshot;
        protected TransactionStatus status = TransactionStatus.Uninitialized;

        public TransactionStatus GetStatus() { return status; }

        protected void Begin()
        {
            if (status == TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has already been started.");
            snapshot = document.Snapshot();
            status = TransactionStatus.Started;
        }

        protected void CheckStarted()
        {
            if (status != TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started.");
        }

        protected void Undo()
        {
            document.Restore(snapshot);
            status = TransactionStatus.RolledBack;
        }

        public virtual void Dispose()
        {
            if (status == TransactionStatus.Started)
                Undo();
        }
    }

    public class Transaction : TransactionBase
    {
        private FailureHandlingOptions failureHandlingOptions = new FailureHandlingOptions();
        private string name;

        public Transaction(Document document, string name)
        {
            this.document = document;
            this.name = name;
        }

        public FailureHandlingOptions GetFailureHandlingOptions() { return failureHandlingOptions; }
        public void SetFailureHandlingOptions(FailureHandlingOptions options) { failureHandlingOptions = options; }

        public TransactionStatus Start()
        {
            if (document.openTransaction != null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Another transaction is open in the document.");
            Begin();
            document.openTransaction = this;
            return status;
        }

        /// <summary>Runs the failures preprocessor; it may turn the commit into a rollback.</summary>
        public TransactionStatus Commit()
        {
            CheckStarted();
            document.openTransaction = null;
            if (Preprocess() == FailureProcessingResult.ProceedWithRollBack)
            {
                Undo();
                return status;
            }
            status = TransactionStatus.Committed;
            document.Regenerate();
            RaiseDocumentChanged();
            return status;
        }

        public TransactionStatus RollBack()
        {
            CheckStarted();
            document.openTransaction = null;
            Preprocess();
            Undo();
            return status;
        }

        public override void Dispose()
        {
            if (status == TransactionStatus.Started)
                document.openTransaction = null;
            base.Dispose();
        }

        private FailureProcessingResult Preprocess()
        {
            if (failureHandlingOptions.preprocessor == null)
                return FailureProcessingResult.Continue;
            FailuresAccessor accessor = new FailuresAccessor(new List<FailureMessageAccessor>(), failureHandlingOptions);
            return failureHandlingOptions.preprocessor.PreprocessFailures(accessor);
        }

        private void RaiseDocumentChanged()
        {
            if (document.Application == null)
                return;
            List<ElementId> added = document.elements.Keys.Where(k => !snapshot.ContainsKey(k)).Select(k => new ElementId(k)).ToList();
            List<ElementId> deleted = snapshot.Keys.Where(k => !document.elements.ContainsKey(k)).Select(k => new ElementId(k)).ToList();
            document.Application.RaiseDocumentChanged(new DocumentChangedEventArgs(document, added, deleted, new List<ElementId>()));
        }
    }

    public class SubTransaction : TransactionBase
    {
        public SubTransaction(Document document) { this.document = document; }

        public TransactionStatus Start()
        {
            if (document.openTransaction == null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A sub-transaction needs an open transaction.");
            Begin();
            return status;
        }

        public TransactionStatus Commit()
        {
            CheckStarted();
            status = TransactionStatus.Committed;
            return status;
        }

        public TransactionStatus RollBack()
        {
            CheckStarted();
            Undo();
            return status;
        }
    }

    public class TransactionGroup : TransactionBase
    {
        private string name;

        public TransactionGroup(Document document, string name)
        {
            this.document = document;
            this.name = name;
        }

        public TransactionStatus Start() { Begin(); return status; }

        public TransactionStatus Commit()
        {
            CheckStarted();
            status = TransactionStatus.Committed;
            return status;
        }

        public TransactionStatus Assimilate() { return Commit(); }

        public TransactionStatus RollBack()
        {
            CheckStarted();
            Undo();
            return status;
        }
    }
}
