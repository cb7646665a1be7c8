/*
 * Builds server requests and holds the reply shapes they decode into. A command is made with
 * create, given arguments through chained addPostValue calls, and handed as a whole to
 * ServerConnector by send. Its url picks one of three shared base addresses by URLType, and param
 * joins the service name with the escaped arguments. ServerExtensions turns a base64 gzip reply
 * body back into UTF-8 text.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using System.IO;
using System.Text;
using Ionic.Zlib;
using LitJson;
using CommandDataObjects;
using Newtonsoft.Json;

public class ResponceBase
{
    public Pinfo playerinfo;
}

public class ResultCrypt
{
    public int gzip;
    public int encrypt;
}

public class ResultString
{
    public string result = string.Empty;
}

public class ResultSingle<T> where T : class
{
    public T result;
}

/// <summary>
/// Reply envelope; a new instance starts with errcode 0, errtype 1 and param "0" rather than empty
/// values.
/// </summary>
class Result<T> where T : class
{
    public int errcode;
    public int errtype = 1;
    public string errmsg = string.Empty;
    public int gzip;
    public string param = "0";
}

//
// Server Extensions
//
public static class ServerExtensions
{

    /// <summary>
    /// Convert.FromBase64String throws FormatException when the input is not valid base64. A null
    /// or empty decode result is returned as an empty string, so callers never receive null.
    /// </summary>
    public static string Base64AndGZipDecompress(this string str)
    {
        Byte[] bytes = System.Convert.FromBase64String(str);
        string newstr = UnZip(bytes);

        if (string.IsNullOrEmpty(newstr))
            newstr = string.Empty;

        return newstr;
    }

    public static string Zip(string value)
    {
        return string.Empty;
    }

    public static string UnZip(this Byte[] value)
    {
        Byte[] dataBuffer = value;
        MemoryStream ms = new MemoryStream(dataBuffer);

        Unity.IO.Compression.GZipStream zipStream = new Unity.IO.Compression.GZipStream(ms, Unity.IO.Compression.CompressionMode.Decompress);
        // Output is read repeatedly, until the stream ends, through a buffer 32 times the
        // compressed size.
        dataBuffer = new Byte[(ulong)dataBuffer.Length * 32];
        MemoryStream outStream = new MemoryStream();
        int intRead;
        while ((intRead = zipStream.Read(dataBuffer, 0, dataBuffer.Length)) > 0)
            outStream.Write(dataBuffer, 0, intRead);

        // The decompressed bytes are decoded as UTF-8 text.
        string text = Encoding.UTF8.GetString(outStream.ToArray());
        outStream.Dispose();

        zipStream.Close();
        ms.Close();

        zipStream.Dispose();
        ms.Dispose();

        // Every decoded reply is written to the Unity log in full.
        Debug.Log(text);

        return text;
    }


}

public class ServerCommand
{

    public CommandDataObjects.Command command { get; private set; }

    /// <summary>
    /// Set only in the constructor; it decides both url and needsEncryption.
    /// </summary>
    private URLType type;

    public SendType sendType;


    public enum URLType
    {
        Version,
        Login,
        Game
    }

    public enum SendType
    {
        Get,
        Post
    }

    /// <summary>
    /// The reply's errcode: 0 is success.
    /// </summary>
    public enum ResultType
    {
        OK
    }

    public ServerCommand(CommandDataObjects.Command c, URLType urltype, SendType sType)
    {
        arguments = new Dictionary<string, string>();
        command = c;
        type = urltype;
        sendType = sType;
    }

    /// <summary>
    /// Created in the constructor and filled only through addPostValue; param reads it afresh on
    /// each access.
    /// </summary>
    public readonly Dictionary<string, string> arguments;

    public static string serverURL
    {
        get
        {
            return VersionInf.inf.GetVersionUrl();
        }
    }

    /// <summary>
    /// Shared by every command of the matching type and empty until assigned; while empty, url
    /// returns an empty string.
    /// </summary>
    public static string gsListURL = string.Empty;
    public static string loginURL = string.Empty;

    public string url
    {
        get
        {
            string _url = string.Empty;
            if (type == URLType.Game)
                _url = gsListURL;
            else if (type == URLType.Version)
                _url = serverURL;
            else if (type == URLType.Login)
                _url = loginURL;

            // An empty base stays empty instead of becoming a lone "?". Otherwise base "X" becomes
            // "X?", so param can be appended directly.
            if (_url.Length == 0)
                return _url;

            return _url + "?";
        }
    }

    public bool needsEncryption
    {
        get
        {
            return type == URLType.Game;
        }
    }

    public string param
    {
        get
        {
            // For example, if command.command() returns "login" and arguments holds uid=7, the
            // result is "service=login&uid=7".
            return "service=" + command.command() + arguments.ToUrlVariables();
        }
    }

    /// <summary>
    /// Passing only a SendType picks this overload, which fixes the URL type to Game.
    /// </summary>
    public static ServerCommand create(CommandDataObjects.Command id, SendType sType)
    {
        return new ServerCommand(id, URLType.Game, sType);
    }

    public static ServerCommand create(CommandDataObjects.Command id, URLType type = URLType.Game, SendType sType = SendType.Get)
    {
        return new ServerCommand(id, type, sType);
    }

    public ServerCommand addPostValue<T>(string key, T value)
    {
        // Null values and values whose text is empty are skipped, and the rest are URL-escaped.
        // Dictionary.Add throws on a repeated key, so each key can be added only once per command.
        // Returns the same command so calls can be chained.
        if (value != null && value.ToString().Length > 0)
        {
            arguments.Add(key, WWW.EscapeURL(string.Empty + value));
        }
        return this;
    }

    public IEnumerator send<T>(CommandCallback<T> callback, Transform sender = null)
        where T : class
    {
        // Returns the enumerator produced by ServerConnector; nothing in this method starts or
        // steps it.
        return ServerConnector.Instance.send<T>(this, callback, sender);
    }

}
