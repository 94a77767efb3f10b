/*
 * Describes the shape of a failed result: an integer response code plus a nested value that
 * carries the result code, the error parameters and the message as strings.
 */
using UnityEngine;
using DG.Tweening;

    [System.Serializable]
    public class PPlusPriceInfo_FailedResultJSON
    {
        public PPlusPriceInfo_FailedValue value;
        public int response_code;
    }

    [System.Serializable]
    public class PPlusPriceInfo_FailedValue
    {
        public string result_code;
        public string error_params;
        public string result_msg;
    }
