// Stands in for the YunvaIM voice-chat SDK: no voice service exists, so init and every request answer failure.
using System;

namespace YunvaIM
{
    public class ImThirdLoginResp
    {
        public int result;
        public string msg;
        public string nickName;
        public int userId;
    }

    public class ImRecordStopResp
    {
        public string strfilepath;
        public uint time;
    }

    public class ImUploadFileResp
    {
        public int result;
        public int percent;
        public string fileurl;
    }

    public class ImRecordFinishPlayResp
    {
        public int result;
    }

    public class YunVaImSDK
    {
        const int Unavailable = -1;
        const string NoService = "voice chat is not available";

        public static readonly YunVaImSDK instance = new YunVaImSDK();

        public int YunVa_Init(int context, uint appid, string path, bool isTest, bool oversea)
        {
            return Unavailable;
        }

        public void YunVaOnLogin(string tt, string seq, string[] wildCard, int readstatus, Action<ImThirdLoginResp> response)
        {
            response(new ImThirdLoginResp { result = Unavailable, msg = NoService });
        }

        /// <summary>
        /// No recording is started, so RecordStopRequest later answers with no file, where the SDK
        /// would record to filePath.
        /// </summary>
        public void RecordStartRequest(string filePath, int isSpeech, string ext)
        {
        }

        // Nothing was recorded, so the answer has no file.
        public void RecordStopRequest(Action<ImRecordStopResp> response)
        {
            response(new ImRecordStopResp());
        }

        public void UploadFileRequest(string filePath, string fileRetTime, Action<ImUploadFileResp> response)
        {
            response(new ImUploadFileResp { result = Unavailable });
        }

        public void RecordStartPlayRequest(string filePath, string url, string ext, Action<ImRecordFinishPlayResp> response)
        {
            response(new ImRecordFinishPlayResp { result = Unavailable });
        }

        /// <summary>
        /// Nothing plays here, so there is nothing to stop.
        /// </summary>
        public void RecordStopPlayRequest()
        {
        }
    }
}
