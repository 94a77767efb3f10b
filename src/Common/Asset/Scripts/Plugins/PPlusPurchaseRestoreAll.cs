/*
 * Declares serializable data shapes for a restore-all result, repeating the single-purchase
 * success fields but with restore_count as an integer. On failure the value object holds its own
 * restore_count, result_code and response_code beside the wrapper's response_code, and its
 * error_params carry the product id, purchase time, transaction id and result message.
 */
using UnityEngine;
using DG.Tweening;

    [System.Serializable]
    public class PPlusPurchaseRestoreAll_SuccessResultJSON
    {
        public PPlusPurchaseRestoreAll_SuccessValue value;
        public int response_code;
    }

    [System.Serializable]
    public class PPlusPurchaseRestoreAll_SuccessValue
    {
        public string pay_id;
        public string store_product_id;

        public string transaction_id;
        public int purchased_time;
        public bool is_already_purchased;
        public string purchase_token;
        public string user_payload;
        public string transaction_type;
        public int restore_count;

        public string store_product_type;
        public string developer_payload;
    }

    [System.Serializable]
    public class PPlusPurchaseRestoreAll_FailedResultJSON
    {
        public PPlusPurchaseRestoreAll_FailedValue value;
        public int response_code;
    }

    [System.Serializable]
    public class PPlusPurchaseRestoreAll_FailedValue
    {
        public int restore_count;
        public string result_code;
        public PPlusPurchaseRestoreAll_ErrorParams error_params;
        /// <summary>
        /// This response_code is separate from the one on the wrapper, so the two can be read
        /// independently.
        /// </summary>
        public int response_code;
    }

    [System.Serializable]
    public class PPlusPurchaseRestoreAll_ErrorParams
    {
        public string store_product_id;
        public int purchased_time;
        public string transaction_id;
        public string result_msg;
    }
