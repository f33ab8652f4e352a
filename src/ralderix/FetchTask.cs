/*
 * Sends one HTTP GET at a time to a fixed address, carrying the payload in a data query parameter
 * that can be encrypted, and passes the decrypted response, or null on error, to a listener. Build
 * the task with create and set an address before calling sendData. The request runs in a coroutine
 * started through the RGame, and mState moves from loading to either success or network error.
 */
using UnityEngine;
using System.Collections;
using Utilities.Common;

namespace ralderix
{
    public class FetchTask
    {
        public delegate void OnHandleResult(string result);

        /// <summary>
        /// State begins at 0, which matches none of these values, until the first send.
        /// </summary>
        public static int LOADING = 1;
        public static int SUCCESSED = 2;
        public static int NETWORK_ERROR = 3;

        int mState;
        string mAddress;
        string mData;
        RGame mRGame;
        IDataEncryption mDataEncryption;

        OnHandleResult mHandleResultListener;

        FetchTask(RGame pRGame)
        {
            mRGame = pRGame;
        }

        public FetchTask setAddress(string mAddress)
        {
            this.mAddress = mAddress;

            return this;
        }

        FetchTask setData(string mData)
        {
            this.mData = mData;

            return this;
        }

        public bool isLoading()
        {
            return mState == LOADING;
        }

        public int getState()
        {
            return mState;
        }

        public FetchTask setEncryptionMethod(IDataEncryption pEncryption)
        {
            mDataEncryption = pEncryption;
            return this;
        }

        public bool sendData(string data)
        {
            // A send made while a request is pending returns false and is dropped.
            if (!isLoading())
            {
                setData(data);
                mState = LOADING;

                string url = mAddress;

                // Null or empty data sends the bare address; otherwise the value is encrypted when
                // a method is set and then URL-escaped.
                if (mData != null && mData.Length > 0)
                {
                    url = mAddress + "?data=" + System.Uri.EscapeDataString(mDataEncryption != null ? mDataEncryption.encryptValue(data) : data);
                }

                WWW www = new WWW(url);
                mRGame.startCoroutine(waitForRequest(www));

                return true;
            }

            return false;
        }

        IEnumerator waitForRequest(WWW www)
        {
            // Yielding the WWW resumes once the request completes; on error the result is null and
            // decryption is skipped.
            yield return www;
            handleResult(www.error == null ? (mDataEncryption != null ? mDataEncryption.decryptValue(www.text) : www.text) : null);
        }

        void handleResult(string result)
        {
            // The listener also runs on failure and receives null, so it must check before using
            // the result.
            mState = result != null ? FetchTask.SUCCESSED : FetchTask.NETWORK_ERROR;

            if (mHandleResultListener != null)
            {
                mHandleResultListener(result);
            }
        }

        public static FetchTask create(RGame pRGame, OnHandleResult pHandlerResult, IDataEncryption pEncryption = null)
        {
            FetchTask task = new FetchTask(pRGame).setEncryptionMethod(pEncryption);
            task.mHandleResultListener = pHandlerResult;
            return task;
        }
    }
}
