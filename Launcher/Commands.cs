// Plays the player's and the UI camera's part: typed commands, one a line, that click, type, call, wait and show.
// A PATH is names joined by '/'; a part "NAME#N" picks the N-th (from 0) of same-named siblings, such as list rows cloned as "bar(Clone)".
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

public static class Commands
{
    /// <summary>Simulated seconds run after click, type and call, so the coroutines and requests they start can complete.</summary>
    public static float Settle = 1f;
    public static bool QuitRequested { get; private set; }

    const string Usage = "commands: click PATH | type PATH TEXT | wait SECONDS | show [PATH] | call PATH METHOD | quit";

    /// <summary>The frames wait for the game's socket answers as they wait for its WWW requests: SocketLog reads them from the game's log.</summary>
    static Commands()
    {
        var log = new SocketLog(Console.Out);
        Console.SetOut(log);
        EngineHost.WaitForSockets = log.Wait;
    }

    /// <summary>Runs one command line; prints and returns what the command itself reports.</summary>
    public static string Run(string line)
    {
        var output = new StringBuilder();
        line = line.Trim();
        int space = line.IndexOf(' ');
        string verb = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        bool settle = true;
        switch (verb)
        {
            case "":
                return "";
            case "click":
                Click(rest, output);
                break;
            case "type":
                TypeText(rest, output);
                break;
            case "call":
                Call(rest, output);
                break;
            case "wait":
                float seconds;
                if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) EngineHost.RunFor(seconds);
                else output.AppendLine("wait: SECONDS is a number");
                settle = false;
                break;
            case "show":
                Show(rest, output);
                settle = false;
                break;
            case "quit":
                QuitRequested = true;
                settle = false;
                break;
            default:
                output.AppendLine(Usage);
                settle = false;
                break;
        }
        if (settle) EngineHost.RunFor(Settle);
        Console.Write(output);
        return output.ToString();
    }

    static GameObject Find(string path, StringBuilder output)
    {
        var go = path.Length == 0 ? null : EngineHost.FindPath(path);
        if (go == null) output.AppendLine("no object at " + path);
        else if (!go.activeInHierarchy) { output.AppendLine(path + " is not active"); go = null; }
        return go;
    }

    /// <summary>Splits "PATH ARG" where PATH may hold spaces: the longest leading part naming an object is the path.</summary>
    static GameObject FindWithArgument(string text, StringBuilder output, out string argument)
    {
        for (int i = text.Length; i > 0; i = text.LastIndexOf(' ', i - 1))
        {
            if (EngineHost.FindPath(text.Substring(0, i)) == null) continue;
            argument = i < text.Length ? text.Substring(i + 1) : "";
            return Find(text.Substring(0, i), output);
        }
        argument = "";
        output.AppendLine("no object at " + text);
        return null;
    }

    /// <summary>NGUI's click: the UI camera reaches only objects whose collider and button are enabled, then sends OnClick.</summary>
    static void Click(string path, StringBuilder output)
    {
        var go = Find(path, output);
        if (go == null) return;
        foreach (var collider in go.GetComponents<Collider>())
            if (!collider.enabled) { output.AppendLine(path + " is disabled"); return; }
        foreach (var button in go.GetComponents<UIButton>())
            if (!button.isEnabled) { output.AppendLine(path + " is disabled"); return; }
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Typing into an NGUI input: the value changes (onChange), then Enter submits it (onSubmit).</summary>
    static void TypeText(string text, StringBuilder output)
    {
        string value;
        var go = FindWithArgument(text, output, out value);
        if (go == null) return;
        var inputs = go.GetComponents<UIInput>();
        if (inputs.Length == 0) { output.AppendLine(go.name + " has no UIInput"); return; }
        inputs[0].value = value;
        inputs[0].Submit();
    }

    static void Call(string text, StringBuilder output)
    {
        string method;
        var go = FindWithArgument(text, output, out method);
        if (go == null) return;
        if (method.Length == 0) { output.AppendLine("call: PATH METHOD"); return; }
        // As a prefab's button does: the handler sits on the object or on a panel above it, and gets the object as its sender.
        var receiver = go.transform;
        while (receiver.parent != null && !Array.Exists(receiver.GetComponents<MonoBehaviour>(), c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(m => m.Name == method)))
            receiver = receiver.parent;
        receiver.gameObject.SendMessage(method, go, SendMessageOptions.RequireReceiver);
    }

    /// <summary>Prints the active tree under path (or every root), one object a line, with what its widgets show.</summary>
    static void Show(string path, StringBuilder output)
    {
        if (path.Length == 0)
        {
            foreach (var root in EngineHost.Roots) if (root.activeSelf) Print(root.transform, 0, output);
            return;
        }
        var go = Find(path, output);
        if (go != null) Print(go.transform, 0, output);
    }

    static void Print(Transform t, int depth, StringBuilder output)
    {
        var go = t.gameObject;
        output.Append(' ', depth * 2).Append(go.name);
        foreach (var label in go.GetComponents<UILabel>()) output.Append(" label=\"").Append(label.text).Append('"');
        foreach (var sprite in go.GetComponents<UISprite>()) output.Append(" sprite=").Append(sprite.spriteName);
        foreach (var input in go.GetComponents<UIInput>()) output.Append(" input=\"").Append(input.value).Append('"');
        foreach (var toggle in go.GetComponents<UIToggle>()) output.Append(" toggle=").Append(toggle.value ? "on" : "off");
        foreach (var bar in go.GetComponents<UIProgressBar>()) output.Append(" value=").Append(bar.value.ToString("0.##", CultureInfo.InvariantCulture));
        foreach (var widget in go.GetComponents<UIWidget>()) if (widget.color != Color.white) output.Append(" color=").Append(widget.color);
        foreach (var sprite in go.GetComponents<UISprite>()) if (sprite.fillAmount < 1) output.Append(" fill=").Append(sprite.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
        foreach (var texture in go.GetComponents<UITexture>())
            if (texture.mainTexture != null) output.Append(" texture=").Append(texture.mainTexture.name != "" ? texture.mainTexture.name : texture.mainTexture.width + "x" + texture.mainTexture.height);
        foreach (var web in go.GetComponents<UniWebView>()) output.Append(" url=").Append(web.url);
        foreach (var button in go.GetComponents<UIButton>()) if (!button.isEnabled) output.Append(" (disabled)");
        output.AppendLine();
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) Print(t.GetChild(i), depth + 1, output);
    }
}

/// <summary>
/// The game logs each socket message it sends ("socket send {json}") and each one it receives ("socket receiver {json}", off the main
/// thread, once for each of its handlers, before the one for that message is queued on Loom for the main thread's next Update). After a
/// send that awaits an answer (all but the pings), Wait lets real time pass until an answer has come in and is queued (at most a second
/// after it came in, should the queue have been drained at once), at most five seconds from the send, so the simulated clock does not run
/// ahead of the answer.
/// </summary>
sealed class SocketLog : TextWriter
{
    readonly TextWriter output;
    DateTime? sent, received;

    public SocketLog(TextWriter output) { this.output = output; }

    public override Encoding Encoding { get { return output.Encoding; } }
    public override void Write(char value) { output.Write(value); }
    public override void Write(char[] buffer, int index, int count) { output.Write(buffer, index, count); }
    public override void Write(string value) { output.Write(value); }
    public override void Flush() { output.Flush(); }

    public override void WriteLine(string value)
    {
        string line = value ?? "";
        lock (this)
        {
            if (line.StartsWith("socket send ") && !Regex.IsMatch(line, "\"type\":\"\\w*[Pp]ing\"")) { sent = DateTime.UtcNow; received = null; }
            else if (line.StartsWith("socket receiver ")) received = received ?? DateTime.UtcNow;
            else if (line == "socket close" || line.StartsWith("socket error ")) sent = null;
        }
        output.WriteLine(value);
    }

    public void Wait()
    {
        lock (this)
            while (sent != null && DateTime.UtcNow < (received?.AddSeconds(1) ?? sent.Value.AddSeconds(5)))
            {
                if (received != null && Loom.Pending > 0) sent = null;
                if (sent != null) Monitor.Wait(this, 2);
            }
    }
}
