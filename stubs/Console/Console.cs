// Stand-in for the in-game (Quake-style) console: the command repository the game registers with, and the console log; typed lines are run by the host or a test.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate string ConsoleCommandCallback(params string[] args);

public class ConsoleCommandsRepository
{
    private static ConsoleCommandsRepository instance;

    private readonly Dictionary<string, ConsoleCommandCallback> repository = new Dictionary<string, ConsoleCommandCallback>();

    static ConsoleCommandsRepository()
    {
        // Engine.Start runs the [RuntimeInitializeOnLoadMethod] registrations again after a reset.
        Engine.onReset += () => Instance.repository.Clear();
    }

    public static ConsoleCommandsRepository Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ConsoleCommandsRepository();
            }
            return instance;
        }
    }

    public void RegisterCommand(string command, ConsoleCommandCallback callback)
    {
        repository[command] = callback;
    }

    // Stand-in only: runs a typed line "Name arg1 arg2" (split on spaces) and returns the
    // command's reply, or a "not found" message.
    public string ExecuteCommand(string line)
    {
        string[] parts = (line ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return string.Empty;
        }
        string command = parts[0];
        string[] args = new string[parts.Length - 1];
        Array.Copy(parts, 1, args, 0, args.Length);
        ConsoleCommandCallback callback;
        if (!repository.TryGetValue(command, out callback))
        {
            return "Command " + command + " not found.";
        }
        return callback(args);
    }
}

public class ConsoleLog
{
    private static ConsoleLog instance;

    static ConsoleLog()
    {
        Engine.onReset += () => Instance.log = string.Empty;
    }

    public static ConsoleLog Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ConsoleLog();
            }
            return instance;
        }
    }

    // Every line logged since the last reset, one per line.
    public string log = string.Empty;

    public void Log(string message)
    {
        log += message + "\n";
        Console.WriteLine(message);
    }
}
