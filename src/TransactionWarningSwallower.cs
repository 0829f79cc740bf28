/*
 * Failures preprocessor that Transaction installs on its base transaction. It reads Transaction's
 * static flags to decide, during a rollback or a commit, whether Revit's failure messages are
 * deleted before Revit handles them; outside both, nothing is changed.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace PlateDraw_Pxml
{
    public class TransactionWarningSwallower : IFailuresPreprocessor
    {
        private bool eatRollbackWarnings = true;

        private bool eatRollbackErrors = true;

        private bool eatCommitWarnings = true;

        public TransactionWarningSwallower(bool eatRollbackWarnings, bool eatRollbackErrors, bool eatCommitWarnings)
        {
            this.eatRollbackWarnings = eatRollbackWarnings;
            this.eatRollbackErrors = eatRollbackErrors;
            this.eatCommitWarnings = eatCommitWarnings;
        }

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            // During a rollback, warnings are deleted when the rollback-warnings flag is set.
            if (Transaction.IsProcessingRollback())
            {
                if (eatRollbackWarnings)
                {
                    failuresAccessor.DeleteAllWarnings();
                }
                // What remains after the optional deletion is the errors, plus the warnings when
                // they were kept. With eatRollbackErrors set, they are cleared after the rollback
                // instead of being shown, and the rollback goes ahead.
                int remaining = failuresAccessor.GetFailureMessages().Count;
                if (remaining > 0 && eatRollbackErrors)
                {
                    FailureHandlingOptions failureHandlingOptions = failuresAccessor.GetFailureHandlingOptions();
                    failureHandlingOptions.SetClearAfterRollback(clearAfterRollback: true);
                    failuresAccessor.SetFailureHandlingOptions(failureHandlingOptions);
                    return FailureProcessingResult.ProceedWithRollBack;
                }
                return FailureProcessingResult.Continue;
            }
            // On commit only warnings can be deleted; errors are left to Revit's usual handling.
            if (Transaction.IsProcessingCommit())
            {
                if (eatCommitWarnings)
                {
                    failuresAccessor.DeleteAllWarnings();
                }
            }
            return FailureProcessingResult.Continue;
        }
    }
}
