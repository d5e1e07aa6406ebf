/*
 * Holds a customer's faction, budget and pricing settings and runs its painting judgement in Lua
 * through MoonSharp. Start builds the Lua environment, exposing random, logging and helper
 * functions, and then loads the faction script. While loading, the script's addCriteria calls
 * register entries, each with a pass test, a distance measure and dialogue lines. EvaluatePainting
 * calls the script's evaluatePainting with the painting score and scales the returned bid and fame
 * gain. Start must run first, since both interpreters are created there.
 */
using System;
using System.Linq;
using UnityEngine;
using MoonSharp.Interpreter;

[AddComponentMenu("")]
public class AICustomerPersona : MonoBehaviour {
    public Faction faction = Faction.None;
    public Faction parentFaction = Faction.None;
    public string paintEvalScriptName = "StrokePleb.lua";
    [SerializeField] public Sprite authorImage;
    [Tooltip("Maximum amount of money this customer is able to spend")] public int budget = 20;
    [Tooltip("Base fame gain is 0.05 (max fame is 1)")] public float fameGainFactor = 1;
    /// <summary>
    /// Bid multiplier keyed by the player's fame with this faction; the default runs from 1 at fame
    /// 0 to 2 at fame 1.
    /// </summary>
    public AnimationCurve famePriceCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 2));

    public enum Faction {
        None,
        Hipster,
        Punk,
        Mats,
        Minimalist,
        Expressionist,
        Designer,
        Aristocrat,
        End,
    }

    public class EvaluationResult {
        public bool buying;
        public String dialogue;
        public int bid;
        public float fameGain;
    }
    private Script paintingEvalScript;
    /// <summary>
    /// Scratch interpreter for criteria expressions; its globals score and reg1 are overwritten on
    /// every criterion call.
    /// </summary>
    private Script internalEvaluatorScript;

    public string scriptPath {
        get {
            // Resources path without extension, e.g. the default name gives
            // CES_generated/<key>/StrokePleb.
            return "CES_generated/" + MonoSingleton<TranslationStore>.Instance.currentKey + "/" + paintEvalScriptName.Replace(".lua", string.Empty);
        }
    }

    public float excitement { get; set; }
    void Start() {
        excitement = UnityEngine.Random.Range(0.8f, 1.4f);
        

        this.internalEvaluatorScript = new Script();

        this.paintingEvalScript = new Script();
        var randomJumpTable = new Table(paintingEvalScript);
        randomJumpTable["range"] = new Func<float, float, float>(UnityEngine.Random.Range);
        randomJumpTable["intrange"] = new Func<int, int, int>(UnityEngine.Random.Range);
        this.paintingEvalScript.Globals["random"] = randomJumpTable;
        var sys = new Table(paintingEvalScript);
        sys["log"] = new Action<string>(Debug.Log);
        this.paintingEvalScript.Globals["sys"] = sys;
        this.paintingEvalScript.DoString("criteria = {}");
        this.paintingEvalScript.Globals["addCriteria"] = new Action<string, string[]>(AddCriteria);
        this.paintingEvalScript.Globals["isSingleColor"] = new Func<PaintingScore, bool>(IsSingleColor);
        Debug.Log("Loading script file " + scriptPath);
        // Running the script is what fires its addCriteria calls, so criteria exist only after
        // this line.
        this.paintingEvalScript.DoString(Resources.Load<TextAsset>(scriptPath).text);
        Debug.Log("Loaded script file");
        UserData.RegisterType<PaintingScore>();

    }

    [ContextMenu("Extract Criteria")]
    static void ExtractCriteria() {
    }

    bool IsSingleColor(PaintingScore score) {
        return score.colorDominance.Any(v => v == 1);
    }

    void Update() {
        if (Application.isPlaying)
            return;
    }

    /// <summary>
    /// Builds two Lua snippets from one criteria string. With 'score.a &gt; 0.5 and score.b &lt;=
    /// 0.2', the split gives two comparisons, rewritten as math.abs(score.a - 0.5) and
    /// math.abs(score.b - 0.2). valueFunc averages them over 2, and evalFunc keeps the original
    /// boolean. Two-character operators are replaced before single ones so '&lt;=' becomes one
    /// minus.
    /// </summary>
    void AddCriteria(string criteria, string[] dialogues) {
        string[] efuncs = criteria.Replace(" not ", string.Empty).Split(new string[] { " and ", " or ", "&&", "||" }, StringSplitOptions.RemoveEmptyEntries).Select(v => "math.abs(" + v.Replace("<=", "-").Replace(">=", "-").Replace("==", "-").Replace("<", "-").Replace(">", "-") + ")").ToArray();
        string valueFunc = "reg1 = (" + string.Join(" + ", efuncs) + ") / " + efuncs.Count();
        string evalFunc = "reg1 = " + criteria;

        var table = new Table(this.paintingEvalScript);
        // Stores the call's first argument as the global score, runs the snippet and returns reg1.
        table.Set("func", DynValue.NewCallback((a, b) => {
            this.internalEvaluatorScript.Globals.Set("score", b[0]);
            this.internalEvaluatorScript.DoString(evalFunc);
            return this.internalEvaluatorScript.Globals.Get("reg1");
        }));
        table.Set("valueFunc", DynValue.NewCallback((a, b) => {
            this.internalEvaluatorScript.Globals.Set("score", b[0]);
            this.internalEvaluatorScript.DoString(valueFunc);
            return this.internalEvaluatorScript.Globals.Get("reg1");
        }));
        table.Set("dialogues", DynValue.NewTable(paintingEvalScript, dialogues.Select(DynValue.NewString).ToArray()));
        this.paintingEvalScript.Globals.Get("criteria").Table.Append(DynValue.NewTable(table));
    }

    public EvaluationResult EvaluatePainting(Painting painting) {

        PaintingScore score = painting.score; 

        // Lua reads fame as a global, refreshed before each call.
        this.paintingEvalScript.Globals["fame"] = MonoSingleton<Player>.Instance.GetFame(this.faction);
        var evaluated = paintingEvalScript.Call(paintingEvalScript.Globals["evaluatePainting"], score);
        Debug.Log(evaluated.Table["bid"]);
        // Example: a Lua bid of 10 at fame 0 becomes 10 × Player.EndlessFame × 1, truncated to
        // int. fameGain is scaled from 0.1 with no time spent to 2 at 400 or more, so 200 gives
        // 1.05.
        return new EvaluationResult {
            buying = (bool)evaluated.Table["buying"],
            dialogue = (string)evaluated.Table["dialogue"],
            bid = (int)(evaluated.Table.Get("bid").Number * Player.EndlessFame * famePriceCurve.Evaluate(MonoSingleton<Player>.Instance.GetFame(this.faction))),
            fameGain = (float)evaluated.Table.Get("fameGain").Number * Mathf.Lerp(0.1f, 2f, Mathf.Clamp01(painting.score.timeSpent / 400f))
        };
    }
}
