/*
 * Declares serializable data shapes for a restore-completed result: success reports only an
 * integer restore_count, failure only a result code and message, each wrapped with an integer
 * response_code.
 */
using UnityEngine;
using DG.Tweening;

    [System.Serializable]
    public class PPlusPurchaseRestoreCompleted_SuccessResultJSON
    {
        public PPlusPurchaseRestoreCompleted_SuccessValue value;
        public int response_code;
    }

    [System.Serializable]
    public class PPlusPurchaseRestoreCompleted_SuccessValue
    {
        public int restore_count;
    }

    [System.Serializable]
    public class PPlusPurchaseRestoreCompleted_FailedResultJSON
    {
        public PPlusPurchaseRestoreCompleted_FailedValue value;
        public int response_code;
    }

    [System.Serializable]
    public class PPlusPurchaseRestoreCompleted_FailedValue
    {
        public string result_code;
        public string result_msg;
    }
