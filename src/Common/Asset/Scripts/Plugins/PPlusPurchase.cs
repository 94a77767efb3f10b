/*
 * Declares serializable data shapes for a purchase call's result: a success wrapper and a failure
 * wrapper, each pairing a value object with an integer response_code. Success carries product,
 * transaction, token and payload fields; failure carries result code, message, host and timestamp
 * plus a nested error_params with the product id and purchase time.
 */
using UnityEngine;
using DG.Tweening;

    [System.Serializable]
    public class PPlusPurchase_SuccessResultJSON
    {
        public PPlusPurchase_SuccessValue value;
        public int response_code;
    }

    [System.Serializable]
    public class PPlusPurchase_SuccessValue
    {
        public string pay_id;
        public string store_product_id;
        public string transaction_id;
        public int purchased_time;
        public bool is_already_purchased;
        public string purchase_token;
        public string user_payload;       
        public string transaction_type;
        /// <summary>
        /// restore_count is a string here, unlike the integer field of the same name in the restore
        /// result types.
        /// </summary>
        public string restore_count;
        public string store_product_type;
        public string developer_payload;
    }

    [System.Serializable]
    public class PPlusPurchase_FailedResultJSON
    {
        public PPlusPurchase_FailedValue value;
        public int response_code;
    }

    [System.Serializable]
    public class PPlusPurchase_FailedValue
    {
        public string result_code;
        public string error_timestamp;
        public string error_host;
        public string result_msg;
        public PPlusPurchase_ErrorParams error_params;
        public string error_message;
}

    [System.Serializable]
    public class PPlusPurchase_ErrorParams
    {
        public int purchased_time;
        public string store_product_id;
    }
