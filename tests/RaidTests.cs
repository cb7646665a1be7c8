using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class RaidTests
{
    [Fact]
    public void Scratch()
    {
        if (Environment.GetEnvironmentVariable("SCRATCH14") == null) return;
        var log = new System.IO.StreamWriter("/tmp/job14/test.txt") { AutoFlush = true };
        Console.SetOut(log);
        GuildTests.Play("ally0001", (w, me) =>
        {
            foreach (var line in System.IO.File.ReadAllLines("/tmp/job14/scratch.txt"))
            {
                Console.WriteLine("> " + line);
                Console.WriteLine(Commands.Run(line));
            }
        });
    }
}
