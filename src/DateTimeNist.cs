/*
 * Fetches the current time from a JSON time service over HTTP and turns its seconds-since-epoch
 * field into a DateTime. Now sends a blocking GET with a five-second timeout, parses the body with
 * JsonUtility into TimeJson, and passes its st value to UnixTimeToDateTime. A non-OK status or any
 * failure raised as a WebException leaves the result at DateTime.MinValue.
 */
using UnityEngine;
using System;
using System.Net;
using System.IO;
using System.Text;

public class DateTimeNist
{
    public DateTimeNist()
    {

    }

    public static DateTime Now
    {
        get
        {
            DateTime returnDateTime = DateTime.MinValue;

            // When the environment variable is set, its value replaces the built-in service URL.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Environment.GetEnvironmentVariable("FENVILOR_NICT_URL") ?? "https://ntp-a1.nict.go.jp/cgi-bin/json");

            request.Method = "GET";
            // コンテント・タイプを指定
            request.ContentType = "application/json; charset=utf-8";

            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes("username:password"));
            request.PreAuthenticate = true;
            request.Timeout = 5000;

            //通信実行
            try
            {
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string strResult;
                    using (Stream sr = response.GetResponseStream())
                    {
                        StreamReader reader = new StreamReader(sr, Encoding.UTF8);
                        strResult = reader.ReadToEnd();
                    }

                    Debug.Log("NICT html = " + strResult);
                    TimeJson timeJson = JsonUtility.FromJson<TimeJson>(strResult);

                    returnDateTime = UnixTimeToDateTime(timeJson.st);

                }


            }
            catch (WebException ex)
            {
                // Only WebException is caught; an error thrown while parsing the body, for
                // example, reaches the caller of Now.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    var errres = (HttpWebResponse)ex.Response;
                    Debug.Log("errres.ResponseUri" + errres.ResponseUri);
                    Debug.Log(errres.StatusCode + ":" + errres.StatusDescription);
                }
                else
                {
                    Debug.Log("errres.ResponseUri" + ex.Message);
                }
            }

            return returnDateTime;
        }

    }

    private class TimeJson
    {
        public double st;
    }

    /// <summary>
    /// Adds unixTime seconds to the epoch and then nine hours, so st = 3600 gives one hour past the
    /// epoch and returns ten hours past it.
    /// </summary>
    public static DateTime UnixTimeToDateTime(double unixTime)
    {
        //１９７０・1・1の情報
        DateTime toTime = new DateTime(1970, 1, 1,0,0,0,DateTimeKind.Utc);

        toTime = toTime.AddSeconds(unixTime);

        //9時間加える（世界基準時間 -> 現地標準時間）
        toTime = toTime.AddHours(9);

        return toTime;
    }

    
}
