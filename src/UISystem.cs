/*
 * Shows and hides a fixed set of UI panel GameObjects from a Panel bit mask, keeping a stack of
 * earlier masks so screens can be pushed and popped. Start fills panelArr in the enum's bit order,
 * activates every panel, broadcasts Initialize and then pushes NONE. SetPanelsToShow is the one
 * place that switches panels on and off and sends OnOpen to those newly shown; push, pop, Clear
 * and ShowPausable all go through it. The static instance is set in Start, so it is null before
 * then.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class UISystem : MonoBehaviour
{
    [System.Flags]
    public enum Panel
    {
        NONE = 0,
        EASEL = 1,
        PAINTING_INSPECTOR = 1 << 1,
        ECONOMY_OVERVIEW = 1 << 2,
        MAIN_MENU = 1 << 3,
        GAME_MENU = 1 << 4,
        WIN_PANEL = 1 << 5,
        LOSE_PANEL = 1 << 6,
        CREDITS = 1 << 7,
        PAUSE_PANEL = 1 << 8,
        /// <summary>
        /// OVERLAY's bit, index 9, has no entry in panelArr, so SetPanelsToShow and the getters
        /// never act on it.
        /// </summary>
        OVERLAY = 1 << 9,
        /// <summary>
        /// END takes the next value after OVERLAY, 513, so it is not a single bit.
        /// </summary>
        END
    }

    public static UISystem instance => _inst;
    static UISystem _inst;

    [SerializeField] GameObject easel;
    [SerializeField] GameObject paintingInspector;
    [SerializeField] GameObject economyOverviewUI;
    [SerializeField] GameObject mainMenu;
    [SerializeField] GameObject gameMenu;
    [SerializeField] GameObject winPanel;
    [SerializeField] GameObject losePanel;
    [SerializeField] GameObject creditsUI;
    [SerializeField] GameObject pausePanel;


    public Panel panelStates { get; private set; }

    [ShowInInspector]
    Stack<Panel> panelStateStack = new Stack<Panel>();

    /// <summary>
    /// The bit of PAUSE_PANEL, 256, is halved 8 times, giving 9: the nine panels from EASEL up to it.
    /// </summary>
    public static int N_PANELS
    {
        get
        {
            int x = (int)Panel.PAUSE_PANEL;
            int panels = 1;
            while (x > 1)
            {
                x /= 2;
                panels++;
            }
            return panels;
        }
    }

    GameObject[] panelArr;

    public SpeechBubbleManager speechManager;
    public bool locked;

    void Start()
    {
        _inst = this;
        DontDestroyOnLoad(gameObject);

        // The order must match the enum bits: index i stands for the panel with value 1 << i.
        panelArr = new GameObject[]
        {
            easel, paintingInspector, economyOverviewUI, mainMenu, gameMenu, winPanel, losePanel, creditsUI, pausePanel
        };

        //Weird 'bug' fix, activate all panels first so OnOpen method isn't called before everything is up
        foreach (GameObject go in panelArr)
        {
            go.SetActive(true);
        }
        // Sent while every panel is active, because inactive objects receive no messages; the NONE
        // push that follows then deactivates them all.
        BroadcastMessage("Initialize");

        PushPanelState(Panel.NONE);
    }

    void Update()
    {

    }

    void SetPanelsToShow(Panel panels)
    {
        // These are the requested bits that were not shown before, and only these get OnOpen. For
        // example, with EASEL and CREDITS shown, a request for EASEL and GAME_MENU gives
        // GAME_MENU. The mask is taken before the pause bit is kept, so a kept pause panel is not
        // reopened.
        Panel newPanel = panels & ~panelStates;

        // While pausing is allowed, a pause panel already shown stays shown.
        if (ActManager.inst && ActManager.inst.pausingEnabled)
        {
            panels |= (panelStates & Panel.PAUSE_PANEL);
        }

        panelStates = panels;

        for (int i = 0; i < panelArr.Length; i++)
        {
            // A null entry is logged and skipped, and the remaining panels are still processed.
            if (!panelArr[i])
            {
                Debug.LogError($"Panel at index: {i} is null");
                continue;
            }

            int panelValue = 1 << i;
            // Active exactly when bit i is set; for i = 3, that is MAIN_MENU, value 8.
            panelArr[i].SetActive((panels & (Panel)panelValue) == (Panel)panelValue);

            if ((newPanel & (Panel)panelValue) == (Panel)panelValue)
            {
                panelArr[i].SendMessage("OnOpen", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Raycasts the current event system at the mouse position. Returns true only if some hit
    /// object is tagged BlockMouse, so untagged UI under the pointer does not count.
    /// </summary>
    public bool IsPointerOverUI()
    {
        List<RaycastResult> results = new List<RaycastResult>();
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = Input.mousePosition;
        EventSystem.current.RaycastAll(eventData, results);

        foreach (RaycastResult result in results)
        {
            Debug.Log(result.gameObject);
            if (result.gameObject.CompareTag("BlockMouse"))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Show new panels and push current panel states into stack
    /// </summary>
    public void PushPanelState(Panel panels)
    {
        // Saves the mask shown now, so a later pop restores it.
        panelStateStack.Push(panelStates);
        SetPanelsToShow(panels);
    }

    /// <summary>
    /// Pop a panel from stack and make them visble
    /// </summary>
    public void PopPanelState()
    {
        Debug.Log("POP STATE");
        // A count above 1 protects the bottom entry, so popping at the base does nothing.
        if (panelStateStack.Count > 1)
        {
            SetPanelsToShow(panelStateStack.Pop());
        }
    }

    /// <summary>
    /// Remove everything but the initial panel state
    /// </summary>
    public void Clear()
    {
        Debug.Log("CLEAR");
        while (panelStateStack.Count > 1)
        {
            Debug.Log("CLR");
            panelStateStack.Pop();
        }

        // Peek leaves the bottom entry on the stack and shows it again.
        SetPanelsToShow(panelStateStack.Peek());
    }

    /// <summary>
    /// Returns the first panel, in array order, whose bit is in the mask and that is active when
    /// onlyActive is set, or null if none matches. With a combined mask, the lowest matching bit
    /// wins.
    /// </summary>
    public GameObject GetPanelObject(Panel panel, bool onlyActive = true)
    {
        for (int i = 0; i < panelArr.Length; i++)
        {
            int panelValue = 1 << i;
            if ((panel & (Panel)panelValue) == (Panel)panelValue)
            {
                if (panelArr[i].activeSelf || !onlyActive)
                {
                    return panelArr[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Like GetPanelObject, but it moves past a matching panel that lacks a component of type T.
    /// </summary>
    public T GetPanel<T>(Panel panel, bool onlyActive = true) where T : MonoBehaviour
    {
        for (int i = 0; i < panelArr.Length; i++)
        {
            int panelValue = 1 << i;
            if ((panel & (Panel)panelValue) == (Panel)panelValue)
            {
                if (panelArr[i].activeSelf || !onlyActive)
                {
                    Debug.Log("GOT PANEL");
                    T ret = panelArr[i].GetComponent<T>();
                    if (ret != null)
                        return ret;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Collects every matching panel instead of stopping at the first one.
    /// </summary>
    public GameObject[] GetPanels(Panel panel, bool onlyActive = true)
    {
        List<GameObject> panels = new List<GameObject>();
        for (int i = 0; i < panelArr.Length; i++)
        {
            int panelValue = 1 << i;
            if ((panel & (Panel)panelValue) == (Panel)panelValue)
            {
                if (panelArr[i].activeSelf || !onlyActive)
                {
                    panels.Add(panelArr[i]);
                }
            }
        }
        return panels.ToArray();
    }

    void OnBigCloseButtonClicked()
    {
        // Reaches this object and its active children; any without a handler ignore the message.
        BroadcastMessage("OnCloseButtonPressed", SendMessageOptions.DontRequireReceiver);
    }

    void OnPauseButtonPressed()
    {
        // Toggles pausing through ActManager.inst, which must exist here.
        if (ActManager.inst.paused)
        {
            ActManager.inst.Unpause();
        }
        else
        {
            ActManager.inst.Pause();
        }
    }

    public void ShowPausable(bool pausable)
    {
        // Cleared first, so that the pause panel kept while pausing is allowed follows this call.
        panelStates &= ~Panel.PAUSE_PANEL;
        SetPanelsToShow(panelStates | (pausable ? Panel.PAUSE_PANEL : 0));
    }
}
