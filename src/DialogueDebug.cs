using UnityEngine;
using PixelCrushers.DialogueSystem;

public class DialogueDebug
{
    static ConsoleCommandCallback s_deleteAllCallback;
    static ConsoleCommandCallback s_getVariableCallback;
    static ConsoleCommandCallback s_getVariablesCallback;
    static ConsoleCommandCallback s_setVariableCallback;
    static ConsoleCommandCallback s_logVariableCallback;
    static ConsoleCommandCallback s_getQuestCallback;
    static ConsoleCommandCallback s_getQuestsCallback;
    static ConsoleCommandCallback s_allQuestsCallback;
    static ConsoleCommandCallback s_setQuestCallback;
    static ConsoleCommandCallback s_allActiveQuestsCallback;
    static ConsoleCommandCallback s_getItemCallback;
    static ConsoleCommandCallback s_setItemCollectedCallback;
    static ConsoleCommandCallback s_setItemConsumedCallback;
    static ConsoleCommandCallback s_eventLoggingCallback;

    /// <summary>
    /// Registers the commands with <see cref="ConsoleCommandsRepository"/>.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    public static void RegisterDebug()
    {
        var repo = ConsoleCommandsRepository.Instance;

        repo.RegisterCommand("Settings.DeleteAll", DeletePlayerPrefs);
        repo.RegisterCommand("Dialogue.GetVariable", GetVariable);
        repo.RegisterCommand("Dialogue.GetVariables", GetVariables);
        repo.RegisterCommand("Dialogue.SetVariable", SetVariable);
        repo.RegisterCommand("Dialogue.LogVariable", LogVariable);
        repo.RegisterCommand("Dialogue.GetQuest", GetQuest);
        repo.RegisterCommand("Dialogue.GetQuests", GetQuests);
        repo.RegisterCommand("Dialogue.AllQuests", AllQuests);
        repo.RegisterCommand("Dialogue.SetQuest", SetQuest);
        repo.RegisterCommand("Dialogue.AllActiveQuests", AllActiveQuests);
        repo.RegisterCommand("Dialogue.GetItem", GetItem);
        repo.RegisterCommand("Dialogue.SetItemCollected", SetItemCollected);
        repo.RegisterCommand("Dialogue.SetItemConsumed", SetItemConsumed);
        repo.RegisterCommand("Events.SetLogging", BridgeSetEventLogging);
    }

    /// <summary>
    /// Deletes the player prefs.
    /// </summary>
    /// <returns>The success message.</returns>
    /// <param name="args">Arguments.</param>
    public static string DeletePlayerPrefs(params string[] args)
    {
        PlayerPrefs.DeleteAll();
        return "Deleted all player prefs.";
    }

    /// <summary>
    /// Gets the value of a variable.
    /// </summary>
    /// <returns>The variable.</returns>
    /// <param name="arg">Argument.</param>
    public static string GetVariable(params string[] args)
    {
        // Joins the arguments with spaces, so a variable name that contains spaces can be typed as
        // several words.
        string argument = CompressArgs(args);

        if (DialogueLua.DoesVariableExist(argument))
        {
            return LogVariable(argument);
        }
        return argument + " not found.";
    }

    /// <summary>
    /// Gets all matching variables.
    /// </summary>
    /// <returns>The variables.</returns>
    /// <param name="arg">Argument.</param>
    public static string GetVariables(params string[] args)
    {
        return GetVariableSearch(args);
    }

    /// <summary>
    /// Checks all variables for any containing the search terms.
    /// </summary>
    static string GetVariableSearch(string[] args)
    {
        ConsoleLog log = ConsoleLog.Instance;
        // Joins with underscores, so the words typed in a search match keys that use underscores
        // in place of spaces.
        string argument = CompressArgs(args, "_");
        // Reads the whole Lua Variable table so keys can be matched by substring; the match is
        // case sensitive.
        var luaVars = Lua.Run("return Variable").AsTable;
        foreach (string key in luaVars.Keys)
        {
            if (key.Contains(argument))
            {
                log.Log(key + ": " + luaVars[key]);
            }
        }
        // Results go to the console log one per line, and the return value only marks the end.
        return "[END]";
    }

    /// <summary>
    /// Sets the value of a variable.
    /// </summary>
    /// <returns>The variable value.</returns>
    /// <param name="args">Arguments.</param>
    public static string SetVariable(params string[] args)
    {
        // An unknown name is reported rather than created; needs at least two arguments, and a
        // value is stored as the string typed.
        if (DialogueLua.DoesVariableExist(args[0]))
        {
            DialogueLua.SetVariable(args[0], args[1]);
            return LogVariable(args[0]);
        }
        return args[0] + " not found.";
    }

    /// <summary>
    /// Logs the value of a variable.
    /// </summary>
    /// <returns>The variables set value.</returns>
    /// <param name="arg">Argument.</param>
    static string LogVariable(params string[] args)
    {
        return args[0] + ": " + DialogueLua.GetVariable(args[0]).asString;
    }

    /// <summary>
    /// Gets a single quest.
    /// </summary>
    /// <returns>The quest.</returns>
    /// <param name="args">Arguments.</param>
    public static string GetQuest(params string[] args)
    {
        return GetQuestSingle(args[0]);
    }

    /// <summary>
    /// Gets a all quests matching the specified arguments.
    /// </summary>
    /// <returns>The quests.</returns>
    /// <param name="args">Arguments.</param>
    public static string GetQuests(params string[] args)
    {
        return GetQuestSearch(args);
    }

    /// <summary>
    /// Gets the list of all quests.
    /// </summary>
    /// <returns>The all quests.</returns>
    /// <param name="args">Arguments.</param>
    public static string AllQuests(params string[] args)
    {
        // An empty search term is contained in every name, so this lists every quest.
        return GetQuestSearch(new string[] { string.Empty });
    }

    /// <summary>
    /// Checks for a quest matching the name explicitly.
    /// Will not print a list unless explicitly called to.
    /// </summary>
    static string GetQuestSingle(string arg)
    {
        return QuestLog.GetQuestState(arg).ToString();
    }

    /// <summary>
    /// Gets all quests matching the search querry.
    /// </summary>
    static string GetQuestSearch(string[] args)
    {
        ConsoleLog log = ConsoleLog.Instance;
        // Passes every state so quests are listed whatever state they are in.
        string[] quests = QuestLog.GetAllQuests(QuestState.Abandoned | QuestState.Active | QuestState.Failure | QuestState.Success | QuestState.Unassigned, true);
        string argument = CompressArgs(args);
        for (int i = 0; i < quests.Length; i++)
        {
            if (quests[i].Contains(argument))
            {
                log.Log(quests[i] + ": " + QuestLog.GetQuestState(quests[i]).ToString());
            }
        }
        return "[END]";
    }

    /// <summary>
    /// Sets a quest state manually.
    /// States: 'abandoned', 'active', 'failure', 'success', 'unassigned' (default)
    /// </summary>
    /// <returns>Quest name : New quest state.</returns>
    /// <param name="args">Argument.</param>
    public static string SetQuest(params string[] args)
    {
        // Matching ignores case against the enum names; any unknown text falls back to Unassigned.
        QuestState arg = string.Equals(args[1], nameof(QuestState.Abandoned), System.StringComparison.OrdinalIgnoreCase) ? QuestState.Abandoned :
                         string.Equals(args[1], nameof(QuestState.Active), System.StringComparison.OrdinalIgnoreCase) ? QuestState.Active :
                         string.Equals(args[1], nameof(QuestState.Failure), System.StringComparison.OrdinalIgnoreCase) ? QuestState.Failure :
                         string.Equals(args[1], nameof(QuestState.Success), System.StringComparison.OrdinalIgnoreCase) ? QuestState.Success :
                         string.Equals(args[1], nameof(QuestState.Unassigned), System.StringComparison.OrdinalIgnoreCase) ? QuestState.Unassigned :
                         QuestState.Unassigned;

        QuestLog.SetQuestState(args[0], arg);
        return "Set to " + arg.ToString();
    }

    /// <summary>
    /// Logs all active quests.
    /// </summary>
    public static string AllActiveQuests(params string[] args)
    {
        ConsoleLog log = ConsoleLog.Instance;
        string[] quests = QuestLog.GetAllQuests(QuestState.Active);
        for (int i = 0; i < quests.Length; i++)
        {
            log.Log(quests[i] + ": " + QuestLog.GetQuestState(quests[i]).ToString());
        }
        return "[END]";
    }

    /// <summary>
    /// Gets an items unique states.
    /// </summary>
    /// <returns>The item state.</returns>
    /// <param name="args">Arguments.</param>
    public static string GetItem(params string[] args)
    {
        string collected = DialogueLua.GetItemField(args[0], "Is Collected").asString;
        string consumed = DialogueLua.GetItemField(args[0], "Is Consumed").asString;
        return "Item " + args[0] + ": Collected: " + collected + ", Consumed: " + consumed;
    }

    /// <summary>
    /// Sets the specified items Collected field to the value specified (Defaults to False).
    /// </summary>
    /// <returns>The item collected.</returns>
    /// <param name="args">Arguments.</param>
    public static string SetItemCollected(params string[] args)
    {
        // Only lowercase "true" or "false" pass this check, even though the message shows them
        // capitalised.
        if (args[1] != "false" && args[1] != "true")
        {
            return "Please use \"True\" or \"False\" when setting an item bool";
        }

        bool arg = args[1] == "true" ? true : false;

        DialogueLua.SetItemField(args[0], "Is Collected", arg);
        return "Set " + args[0] + " collected field to " + DialogueLua.GetItemField(args[0], "Is Collected").asString;
    }

    /// <summary>
    /// Sets the specified items Consumed field to the value specified (Defaults to False).
    /// </summary>
    /// <returns>The item consumed.</returns>
    /// <param name="args">Arguments.</param>
    public static string SetItemConsumed(params string[] args)
    {
        if (args[1] != "false" && args[1] != "true")
        {
            return "Please use \"True\" or \"False\" when setting an item bool";
        }

        bool arg = args[1] == "true" ? true : false;

        DialogueLua.SetItemField(args[0], "Is Consumed", arg);
        return "Set " + args[0] + " consumed field to " + DialogueLua.GetItemField(args[0], "Is Consumed").asString;
    }

    /// <summary>
    /// Sets the event bridge to log events or not.
    /// </summary>
    /// <returns>The debug.</returns>
    public static string BridgeSetEventLogging(params string[] args)
    {
        // Lowercased first, so any capitalisation of true or false is accepted here, unlike the
        // item commands.
        string argument = args[0].ToLower();
        if (argument != "true" && argument != "false")
        {
            return "Please send true or false parameter.";
        }

        // The assignment expression returns the new value, so the reply shows what was set.
        return "Set Event logging to " + (AM.EventBridge.logEvents = argument == "true" ? true : false);
    }

    #region ====HELPERS====

    /// <summary>
    /// Compresses the arguments.
    /// </summary>
    /// <returns>The args compressed with the required spaces.</returns>
    /// <param name="args">Arguments.</param>
    static string CompressArgs(string[] args, string divider = " ")
    {
        // No arguments gives an empty string; a divider is added only between words, so "a","b"
        // gives "a b".
        string arg = string.Empty;
        for (int i = 0; i < args.Length; i++)
        {
            arg += args[i];

            if (i < args.Length - 1)
            {
                arg += divider;
            }
        }
        return arg;
    }
    #endregion
}
