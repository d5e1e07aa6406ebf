/*
 * Keeps the player's persistent state (money, faction fame, paintings hung in the scene, the
 * painting on the easel, unlocked brush tools, historical paintings and hints) and moves it
 * between the running scene and a binary save file. Awake loads the file into playerSaveData, or
 * writes a fresh save when the file is absent or unreadable. InitializeFromSave then pushes that
 * data into the scene. SaveGame gathers it back in a coroutine that first waits until no save lock
 * is held. Saving is skipped in endless mode, where fame is read from a separate static value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(PlayerEconomy))]
[RequireComponent(typeof(PlayerData))]
[AddComponentMenu("Scripts/Singleton/Player")]
[ResourceSingleton]
public class Player : MonoSingleton<Player>
{
    public List<AICustomerController> CurrentlyActiveCustomers = new List<AICustomerController>();
    public List<InteractablePainting> CurrentlyInteractiablePaintings = new List<InteractablePainting>();
    public List<AgentInteractable> CurrentInteractables = new List<AgentInteractable>();
    public List<AgentActionSystem> CurrentActionSystems = new List<AgentActionSystem>();

    /// <summary>
    /// Shared through the static EndlessFame property and only read back while the Player instance
    /// is in endless mode.
    /// </summary>
    private static float endlessFame = 0;
    public static float EndlessFame
    {
        get
        {
            // Reading EndlessFame needs the Player instance; outside endless mode the stored value
            // is ignored and 1 is returned, even after a set.
            if (MonoSingleton<Player>.Instance.IsEndlessMode)
                return endlessFame;

            return 1;// All fame is 100% in story mode. There's no variation on fame. So judging is fixed. 
        }
        set
        {
            endlessFame = value;
        }
    }
    /// <summary>
    /// Only lists that still hold entries are cleared and reported; empty lists log nothing.
    /// </summary>
    public void ClearListsIfNeeded()
    {
        if (CurrentlyActiveCustomers.Count > 0)
        {
            CurrentlyActiveCustomers.Clear();
            Debug.LogWarning("Customers were not cleared after loading new scene, clearing");
        }
        if(CurrentlyInteractiablePaintings.Count > 0)
        {
            CurrentlyInteractiablePaintings.Clear();
            Debug.LogWarning("Interactable paintings were not cleared after loading new scene, clearing");
        }
        if(CurrentInteractables.Count > 0)
        {
            CurrentInteractables.Clear();
            Debug.LogWarning("Interactables were not cleared after loading new scene, clearing");
        }
        if(CurrentActionSystems.Count > 0)
        {
            CurrentActionSystems.Clear();
            Debug.LogWarning("Action systems were not cleared after loading new scene, clearing");
        }
    }

    /// <summary>
    /// Built from Application.persistentDataPath on every read; SaveToDisk creates the save folder
    /// before writing here.
    /// </summary>
    public static string SaveFilePath => Application.persistentDataPath + "/save/savedata.sav";
    public bool HasAskedPermission = false;

    public MainCharacterController PlayerController;
    public BasicProgressionTracker CurrentProgressionTracker;

    [SerializeField]
    [ReadOnly]
    private PlayerEconomy _economy;
    private PlayerData playerData;

    /// <summary>
    /// LoadFromDisk or ClearSave fills this during Awake; DelayedSave refreshes its fields and
    /// InitializeFromSave reads them back.
    /// </summary>
    private SaveData playerSaveData;
    /// <summary>
    /// Non-null while a DelayedSave coroutine is pending, which turns further SaveGame calls into
    /// no-ops until it ends.
    /// </summary>
    private Coroutine lockRoutine;
    /// <summary>
    /// Filled by AddHistoricalPainting, written into the save, replaced when a save is loaded and
    /// emptied by Clear.
    /// </summary>
    private List<SerializedHistoricalPainting> historicalPaintings = new List<SerializedHistoricalPainting>();

    [Translateable]
    public string endlessModeHandoutLabel = "Handouts";

    public readonly UnityEvent OnFameUpdate = new UnityEvent();

    public PlayerEconomy economy => _economy;

    /// <summary>
    /// Scene name from the loaded save; ClearSave sets it to Act1.1.
    /// </summary>
    public string scene => playerSaveData.sceneName;

    public SteamIntegration steam { get; private set; }

    public bool ShouldInitializeFromSave { get; set; }

    /// <summary>
    /// Decides whether saving runs, whether EndlessFame is used and whether Clear resets the
    /// histograms.
    /// </summary>
    public bool IsEndlessMode { get; set; }

    /// <summary>
    /// Number of LockSaving calls not yet matched by UnlockSaving; DelayedSave holds off writing
    /// until it is back to 0.
    /// </summary>
    [ShowInInspector]
    public int lockLevel { get; private set; }

    public bool IsSaving { get; private set; }

    void Awake()
    {
        playerData = GetComponent<PlayerData>();
        // SteamIntegration is added at runtime here, so each Player gets its own instance in
        // Awake.
        steam = gameObject.AddComponent<SteamIntegration>();

        // Loading here means playerSaveData is set before other methods read it; the ClearSave
        // fallback reads economy, so _economy must already be assigned, for example by Reset in
        // the editor.
        LoadFromDisk();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void Reset()
    {
        // Unity calls Reset in the editor when the component is added or reset; it fills the
        // serialized _economy field and adds a PlayerEconomy if none is found.
        _economy = GetComponent<PlayerEconomy>();
        if (_economy == null) _economy = gameObject.AddComponent<PlayerEconomy>();
    }

    /// <summary>
    /// Resets a run to fresh economy state, starting money, zero fame for every faction and no
    /// historical paintings.
    /// </summary>
    public void Clear()
    {
        try
        {
            economy.FlushFresh();
            economy.money = economy.StartMoney;

            // Only the values change; the faction entries themselves are kept.
            foreach (var faction in playerData.fame)
            {
                faction.Value.Value = 0.0f;
            }

            // Histograms are kept in endless mode and reset otherwise.
            if (!IsEndlessMode)
                CanvasEvaluator.ClearHistograms();

            historicalPaintings.Clear();
        }
        catch (NullReferenceException exception)
        {
            // A null reference here is rethrown with a report naming which of the references used
            // above are null, with the first message and stack trace kept as text so the log shows
            // what was missing.
            string nullReferences = exception.Message + Environment.NewLine + Environment.NewLine + exception.StackTrace + Environment.NewLine + Environment.NewLine;

            if (economy == null)
                nullReferences += $"economy == null: {economy == null}" + Environment.NewLine;

            if (playerData == null)
                nullReferences += $"playerData == null: {playerData == null}" + Environment.NewLine;

            if (playerData != null)
            {
                if (playerData.fame == null)
                    nullReferences += $"playerData.fame == null: {playerData.fame == null}" + Environment.NewLine;

                if (playerData.fame != null)
                {
                    int index = 0;
                    foreach (KeyValuePair<AICustomerPersona.Faction, ObservableValue<float>> fame in playerData.fame)
                    {
                        if (fame.Value == null)
                            nullReferences += $"playerData.fame[{index++}] == null: {fame.Value == null}" + Environment.NewLine;
                    }
                }
            }

            if (historicalPaintings == null)
                nullReferences += $"historicalPaintings == null: {historicalPaintings == null}" + Environment.NewLine;

            throw new NullReferenceException(nullReferences);
        }
    }

    public float GetFame(AICustomerPersona.Faction faction)
    {
        return playerData.fame[faction].Value;
    }

    public void AddFame(AICustomerPersona.Faction faction, float amount)
    {
        string activeScene = SceneManager.GetActiveScene().name;

        // In any scene whose name starts with Act2, the four listed factions stop changing once
        // they reach 0.7. The update event still fires but the value stays as it is, even for
        // negative amounts. The cap is checked only before adding: at 0.72 an added 0.1 is
        // ignored, while at 0.65 it gives 0.75.
        if (activeScene.StartsWith("Act2"))
        {
            switch (faction)
            {
                case AICustomerPersona.Faction.Minimalist:
                case AICustomerPersona.Faction.Expressionist:
                case AICustomerPersona.Faction.Designer:
                case AICustomerPersona.Faction.Aristocrat:

                    if (playerData.fame[faction].Value >= 0.7f)
                    {
                        OnFameUpdate.Invoke();
                        return;
                    }
                    break;
            }
        }

        // Clamp01 keeps fame within 0..1: 0.9 + 0.3 gives 1, and 0.1 - 0.3 gives 0.
        playerData.fame[faction].Value = Mathf.Clamp01(playerData.fame[faction].Value + amount);
        OnFameUpdate.Invoke();
    }

    public void SaveGame()
    {
        if (IsEndlessMode) return; // Can't save endless mode :/ no serialization here

        // A save already queued covers this request, because it gathers scene state only after it
        // stops waiting, and everything from there to its end runs in one go.
        if (lockRoutine == null)
        {
            lockRoutine = StartCoroutine(DelayedSave());
        }
    }

    /// <summary>
    /// Each LockSaving needs a matching UnlockSaving; a pending save writes only once the count is
    /// exactly 0.
    /// </summary>
    public void LockSaving()
    {
        lockLevel++;
    }

    public void UnlockSaving()
    {
        lockLevel--;
    }

    public void AddHistoricalPainting(Painting painting)
    {
        // The act is taken from the active scene name; any scene name not listed leaves it
        // Unknown.
        SerializedHistoricalPainting.Act actMadeIn = SerializedHistoricalPainting.Act.Unknown;

        string activeSceneName = SceneManager.GetActiveScene().name;

        if (activeSceneName.Equals("Act1.1"))
            actMadeIn = SerializedHistoricalPainting.Act.Act1;
        else if (activeSceneName.Equals("Act2.1") || activeSceneName.Equals("Act2.2"))
            actMadeIn = SerializedHistoricalPainting.Act.Act2;
        else if (activeSceneName.Equals("Act3.1") || activeSceneName.Equals("Act3.2") || activeSceneName.Equals("Act3.3") || activeSceneName.Equals("Act3.4"))
            actMadeIn = SerializedHistoricalPainting.Act.Act3;

        // The texture is stored as PNG bytes with its size, so the entry no longer depends on the
        // live texture.
        historicalPaintings.Add(new SerializedHistoricalPainting()
        {
            bytes = painting.source.EncodeToPNG(),
            width = painting.source.width,
            height = painting.source.height,
            actMadeIn = actMadeIn,
            score = painting.score,
            isLandscape = !painting.isPortrait
        });
    }

    /// <summary>
    /// Returns a new array, so callers cannot add to or remove from the stored list.
    /// </summary>
    public SerializedHistoricalPainting[] GetHistoricalPaintings()
    {
        return historicalPaintings.ToArray();
    }

    /// <summary>
    /// FileMode.Create replaces any earlier save file completely, and the write runs synchronously
    /// in the calling frame.
    /// </summary>
    void SaveToDisk()
    {
        Directory.CreateDirectory(Application.persistentDataPath + "/save"); // Ensure save directory exists
        var formatter = new BinaryFormatter();
        using (var file = new FileStream(SaveFilePath, FileMode.Create))
        {
            formatter.Serialize(file, playerSaveData);
        }
    }

    IEnumerator DelayedSave()
    {
        // IsSaving stays true from the request until the write ends, including the time spent
        // waiting for locks.
        IsSaving = true;

        // WaitUntil checks the condition once per frame, so the save resumes in the first frame
        // with no lock held.
        yield return new WaitUntil(() => lockLevel == 0);

        try
        {
            // If the scene has no PaintingSlotIndexer, scenePaintings keeps whatever it held
            // before, whether from the loaded file or an earlier save.
            var indexer = FindObjectOfType<PaintingSlotIndexer>();
            if(indexer != null)
            {
                // The array is sized to filled slots only, and each entry records its slot index i
                // so InitializeFromSave can put it back in the same place. With slots 0..4 and
                // paintings in 1 and 3, scenePaintings gets two entries, with index 1 and index 3.
                int count = indexer.containers.Count(c => c.container.hasPainting);
                playerSaveData.scenePaintings = new SerializedPainting[count];

                int n = 0;
                for (int i = 0; i < indexer.containers.Length; i++)
                {
                    var cont = indexer.containers[i];

                    if (cont.container.hasPainting)
                    {
                        Painting p = cont.container.GetPainting();
                        Debug.Log("Adding painting");
                        playerSaveData.scenePaintings[n] = new SerializedPainting()
                        {
                            bytes = p.source.EncodeToPNG(),
                            height = p.source.height,
                            width = p.source.width,
                            index = i,
                            score = p.score,
                            isLandscape = !p.isPortrait
                        };
                        n++;
                    }
                }
            }

            playerSaveData.sceneName = SceneManager.GetActiveScene().name;
            playerSaveData.money = economy.money;
            // Fame is stored as a plain float array ordered by faction number, so position i is
            // read back as faction i; this lines up only if the keys are 0, 1, 2 and so on with
            // none missing.
            playerSaveData.fame = playerData.fame.OrderBy(o => (int)o.Key).Select(s => s.Value.Value).ToArray();
            playerSaveData.CanContinue = true;
            playerSaveData.sprayToolUnlocked = UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).painter.IsSprayBrushEnabled;
            
            playerSaveData.lazyToolUnlocked = UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).painter.IsLazyBrushEnabled;

            // If the scene has no InteractableEasel, reading its painting throws, the catch below
            // logs it and nothing is written.
            var currentEasel = FindObjectOfType<InteractableEasel>();
            if(currentEasel.painting != null)
            {
                // The canvas is saved together with its stroke record, so stroke statistics carry
                // on after loading.
                var canvasPainter = UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).GetComponentInChildren<CanvasPainter>(true);
                var canvasCopy = canvasPainter.GetCanvasCopy();

                playerSaveData.easelPainting = new SerializedEaselPainting()
                {
                    bytes = canvasCopy.EncodeToPNG(),
                    width = canvasCopy.width,
                    height = canvasCopy.height,
                    strokeRecord = canvasPainter.ReadStrokeRecord().Serialize(),
                    hasPainting = true
                };
            }
            else
            {
                // An empty, non-null placeholder is written when nothing is on the easel;
                // InitializeFromSave checks only hasPainting.
                playerSaveData.easelPainting = new SerializedEaselPainting()
                {
                    hasPainting = false,
                    bytes = new byte[]{},
                    height = 0,
                    width = 0
                };
            }

            playerSaveData.historicalPaintings = historicalPaintings.ToArray();
            playerSaveData.Hints = MonoSingleton<ProgressionTutorials>.Instance.HintData;

            SaveToDisk();
        }
        catch(System.Exception e)
        {
            // Any failure while gathering or writing is only logged; the flags below are still
            // reset, so later SaveGame calls can start a new save.
            Debug.LogWarning(e);
        }

        lockRoutine = null;

        IsSaving = false;
    }

    public void InitializeFromSave()
    {
        // Cleared first, so the flag is off even if loading throws.
        ShouldInitializeFromSave = false;

        var paintingsIndexer = FindObjectOfType<PaintingSlotIndexer>();
        var easel = FindObjectOfType<InteractableEasel>();
        try
        {
            // Hung paintings are restored only when both the slot indexer and an easel exist,
            // since each painting is built from the easel's canvas mesh and material.
            if (paintingsIndexer != null && easel != null)
            {
                for (int i = 0; i < playerSaveData.scenePaintings.Length; i++)
                {
                    Debug.Log(playerSaveData.scenePaintings[i]);
                    Debug.Log(playerSaveData.scenePaintings[i].bytes);
                    Debug.Log(playerSaveData.scenePaintings[i].width);
                    Debug.Log(playerSaveData.scenePaintings[i].height);
                    Debug.Log(playerSaveData.scenePaintings[i].score);
                    var p = Painting.Create(easel.CanvasMesh, easel.CanvasMaterial, playerSaveData.scenePaintings[i].GetTexture(), playerSaveData.scenePaintings[i].score);
                    p.isPortrait = !playerSaveData.scenePaintings[i].isLandscape;
                    Debug.Log(paintingsIndexer.containers[playerSaveData.scenePaintings[i].index]);
                    Debug.Log(p);

                    // The saved index picks the slot, so the scene's containers must be in the
                    // same order as when the save was written.
                    var container = paintingsIndexer.containers[playerSaveData.scenePaintings[i].index];
                    container.container.PutPainting(p);
                    container.UpdateFrame(p);
                }
            }

            // Position i of the saved array becomes faction i, matching the order DelayedSave
            // wrote; a save from ClearSave holds one zero per faction.
            for (int i = 0; i < playerSaveData.fame.Length; i++)
            {
                playerData.fame[(AICustomerPersona.Faction)i].Value = playerSaveData.fame[i];
            }

            playerData.money.Value = playerSaveData.money;

            if (playerSaveData.sprayToolUnlocked)
            {
                UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).painter.EnableSprayTool(false);
            }

            if(playerSaveData.lazyToolUnlocked) {
                UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).painter.EnableLazyBrushTool(false);
            }


            // The easel first gets a fresh painting, then the saved texture and stroke record are
            // put onto its renderer.
            if (playerSaveData.easelPainting.hasPainting)
            {
                var easelToLoad = FindObjectOfType<InteractableEasel>();
                easelToLoad.StartNewPainting();
                var canvasPainter = UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).GetComponentInChildren<CanvasPainter>(true);
                Debug.Log("Going for: " + easelToLoad.painting.GetComponent<MeshRenderer>());
                canvasPainter.NewPainting(easelToLoad.painting.GetComponent<MeshRenderer>(), playerSaveData.easelPainting.GetTexture(), new StrokeRecorder(playerSaveData.easelPainting.strokeRecord));
            }

            // Replaces any historical paintings gathered before loading.
            historicalPaintings = playerSaveData.historicalPaintings.ToList();

            MonoSingleton<ProgressionTutorials>.Instance.SetHints(playerSaveData.Hints);
        }
        catch (NullReferenceException exception)
        {
            // Same kind of report as in Clear, covering the scene objects, save fields and player
            // data this method uses.
            string nullReferences = exception.Message + Environment.NewLine + Environment.NewLine + exception.StackTrace + Environment.NewLine + Environment.NewLine;

            if (paintingsIndexer == null)
                nullReferences += $"paintingsIndexer == null: {paintingsIndexer}" + Environment.NewLine;

            if (easel == null)
                nullReferences += $"easel == null: {easel}" + Environment.NewLine;

            if (playerSaveData == null)
                nullReferences += $"playerSaveData == null: {playerSaveData}" + Environment.NewLine;

            if (playerSaveData != null)
            {
                if (playerSaveData.scenePaintings == null)
                    nullReferences += $"playerSaveData.scenePaintings == null: {playerSaveData.scenePaintings}" + Environment.NewLine;

                if (playerSaveData.scenePaintings != null)
                {
                    for (int i = 0; i < playerSaveData.scenePaintings.Length; i++)
                    {
                        if (playerSaveData.scenePaintings[i] == null)
                            nullReferences += $"playerSaveData.scenePaintings[{i}] == null: {playerSaveData.scenePaintings[i]}" + Environment.NewLine;
                    }
                }

                if (playerSaveData.fame == null)
                    nullReferences += $"playerSaveData.fame == null: {playerSaveData.fame}" + Environment.NewLine;

                if (playerSaveData.historicalPaintings == null)
                    nullReferences += $"playerSaveData.historicalPaintings == null: {playerSaveData.historicalPaintings}" + Environment.NewLine;

                if (playerSaveData.Hints == null)
                    nullReferences += $"playerSaveData.Hints == null: {playerSaveData.Hints}" + Environment.NewLine;

                if (playerSaveData.easelPainting == null)
                    nullReferences += $"playerSaveData.easelPainting == null: {playerSaveData.easelPainting}" + Environment.NewLine;
            }

            if (playerData.money == null)
                nullReferences += $"playerData.money == null: {playerData.money}" + Environment.NewLine;

            if (playerData.fame == null)
                nullReferences += $"playerData.fame == null: {playerData.fame}" + Environment.NewLine;

            if (playerData.fame != null)
            {
                int index = 0;
                foreach (KeyValuePair<AICustomerPersona.Faction, ObservableValue<float>> fame in playerData.fame)
                {
                    if (fame.Value == null)
                        nullReferences += $"playerData.fame[{index++}] == null: {fame.Value}" + Environment.NewLine;
                }
            }

            if (paintingsIndexer == null)
                nullReferences += $"paintingsIndexer == null: {paintingsIndexer}" + Environment.NewLine;

            throw new NullReferenceException(nullReferences);
        }
    }

    /// <summary>
    /// Builds the save for a new game (starting money, scene Act1.1, zero fame, no paintings) and
    /// writes it at once, overwriting any existing file. CanContinue stays false until DelayedSave
    /// writes true.
    /// </summary>
    public void ClearSave()
    {
        playerSaveData = new SaveData()
        {
            CanContinue = false,
            historicalPaintings = new SerializedHistoricalPainting[0],
            fame = new float[(int)AICustomerPersona.Faction.End],
            money = economy.StartMoney,
            sceneName = "Act1.1",
            scenePaintings = new SerializedPainting[0],
            easelPainting = new SerializedEaselPainting()
            {
                hasPainting = false
            }
        };

        SaveToDisk();
    }

    void LoadFromDisk()
    {
        // With no file, a fresh save is written so later loads find one.
        if (!SaveFileExists())
        {
            ClearSave();
            return;
        }

        try
        {
            // The binder limits which types deserialization may create to those listed in
            // SaveDataBinder.
            var formatter = new BinaryFormatter() { Binder = new SaveDataBinder() };
            using (var file = new FileStream(SaveFilePath, FileMode.Open))
            {
                playerSaveData = formatter.Deserialize(file) as SaveData;
            }
        }
        catch (Exception e)
        {
            // A file that cannot be read or holds a type that is not allowed is replaced by a
            // fresh save, so the progress in it is lost.
            Debug.LogWarning(e);
            ClearSave();
        }
    }

    public bool SaveFileExists()
    {
        return System.IO.File.Exists(SaveFilePath);
    }

    public bool CanContinueGame()
    {
        // Reads the in-memory save, so it reflects the last load, reset or save in this session.
        return playerSaveData.CanContinue;
    }

    /// <summary>
    /// Reads back only the types a save is made of; any other type in the file fails the load.
    /// </summary>
    class SaveDataBinder : System.Runtime.Serialization.SerializationBinder
    {
        /// <summary>
        /// Array types pass by their element type, so SerializedPainting[] is allowed because
        /// SerializedPainting is listed.
        /// </summary>
        static readonly Type[] saveTypes =
        {
            typeof(SaveData), typeof(SingleFireNotification), typeof(SerializedEaselPainting), typeof(SerializedStrokeRecord),
            typeof(SerializedStrokeRecord.SerializedStroke), typeof(SerializedVector), typeof(SerializedPainting), typeof(PaintingScore),
            typeof(SerializedHistoricalPainting), typeof(SerializedHistoricalPainting.Act)
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Names are looked up only in SaveData's assembly, and assemblyName is ignored, so the
            // assembly a file names has no effect.
            Type type = typeof(SaveData).Assembly.GetType(typeName);
            if (type == null || !saveTypes.Contains(type.IsArray ? type.GetElementType() : type))
                throw new System.Runtime.Serialization.SerializationException("Not a type of the save: " + typeName);
            return type;
        }
    }
}
