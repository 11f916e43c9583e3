/*
 * Drives the on-screen panel for a loaded ObjectController. It builds a scroll list with one
 * toggle per floor (etaze) followed by toggles for that floor's parts (deliStavbe), and keeps the
 * toggles in step with each item's meshData.show. CreateFloorViews must build the list before
 * UpdateFloorViews runs, because the update writes toggles by child position in the same order.
 * The controller and isShown fields are shared between these two methods and the show/hide
 * handlers. The class also handles the warning modal, preset camera views, the settings window and
 * label font size.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until this component has started.
    /// </summary>
    public static UIManager inst; //instance of UIManager

    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private Transform floorToggles;
    [SerializeField] private GameObject floorTogglePrefab;
    [SerializeField] private GameObject floorPartTogglePrefab;
    [SerializeField] private Slider alphaSlider;

    [SerializeField] private Transform modalPanel;

    [SerializeField] private Movement cameraMovement;

    [SerializeField] private GameObject settingsWindow;

    private ObjectController controller; //set in CreateFloorViews
    public static int labelSize = 110;
    /// <summary>
    /// Remembered so that each rebuild or refresh restores the visibility chosen by SetShowList.
    /// </summary>
    private bool isShown = true; //is scroll-view with floors shown

    // Start is called before the first frame update
    void Start()
    {
        inst = this;

        // With a null controller this only hides the scroll view.
        UpdateFloorViews(null);

        modalPanel.gameObject.SetActive(false);
        settingsWindow.SetActive(false);
    }

    /// <summary>
	/// Updates toggles in the list of floors without changing the structure
	/// </summary>
	public void UpdateFloorViews(ObjectController controller)
    {
        this.controller = controller;

        // The position is read before the toggles change and written back afterwards, so the list
        // keeps its scroll place.
        float yPos = scrollRect.verticalNormalizedPosition;

        if(controller == null || controller.etaze.Count == 0)
        {
            scrollRect.gameObject.SetActive(false);
            return;
        }

        int ind = 0;
        // Writing isOn raises the toggle's onValueChanged listeners, so this static flag is held
        // true for exactly the span of those writes.
        DelStavbe.ignoreToggle = true;
        //set statuses
        for (int i = controller.etaze.Count - 1; i >= 0; i--)
        {
            Etaza e = controller.etaze[i];

            //set floor shown/hidden
            floorToggles.GetChild(ind++).GetComponent<Toggle>().isOn = e.meshData.show;
            for (int k = 0; k < e.deliStavbe.Count; k++)
            {
                DelStavbe dS = e.deliStavbe[k];
                floorToggles.GetChild(ind++).GetComponent<Toggle>().isOn = dS.meshData.show;
            }
        }
        DelStavbe.ignoreToggle = false;

        scrollRect.verticalNormalizedPosition = yPos;

        // The list becomes active only if SetShowList has not hidden it.
        scrollRect.gameObject.SetActive(isShown);
    }


    /// <summary>
    /// Creates all the toggles at once
    /// </summary>
    public void CreateFloorViews(ObjectController controller)
    {
        this.controller = controller;

        float yPos = scrollRect.verticalNormalizedPosition;

        //destroys old ones
        for (int i = 0; i < floorToggles.childCount; i++)
        {
            // Unity's Destroy takes effect at the end of the frame, so childCount and GetChild(i)
            // stay stable throughout this loop.
            Destroy(floorToggles.GetChild(i).gameObject);
        }
        
        //prepare for no controller
        if(controller == null || controller.etaze.Count == 0)
        {
            scrollRect.gameObject.SetActive(false);
            return;
        }

        //create floors
        for (int i = controller.etaze.Count - 1; i >= 0; i--)
        {
            Etaza e = controller.etaze[i];

            GameObject g = Instantiate(floorTogglePrefab, floorToggles);
            g.transform.Find("Label").GetComponent<Text>().text = "Etaža " + e.stevilkaEtaze;
            g.GetComponent<Toggle>().onValueChanged.AddListener(e.ToggleVisibility);
            // isOn is set after the listener is attached, so when it differs from the prefab's
            // value, ToggleVisibility runs at creation.
            g.GetComponent<Toggle>().isOn = e.meshData.show;

            for (int k = 0; k < e.deliStavbe.Count; k++)
            {
                DelStavbe dS = e.deliStavbe[k];

                GameObject gF = Instantiate(floorPartTogglePrefab, floorToggles);
                // Only tipPoligona 1 gets a numbered label; any other value gets the fixed text.
                if (dS.tipPoligona == 1)
                {
                    gF.transform.Find("Label").GetComponent<Text>().text = "Del stavbe " + dS.stevilkaDelaStavbe;
                }
                else
                {
                    gF.transform.Find("Label").GetComponent<Text>().text = "Jašek";
                }
                    
                gF.GetComponent<Toggle>().onValueChanged.AddListener(dS.ToggleVisibility);
                gF.transform.Find("Color").GetComponent<Image>().color = dS.color;
                gF.GetComponent<Toggle>().isOn = dS.meshData.show;
            }
        }
            
        scrollRect.verticalNormalizedPosition = yPos;

        scrollRect.gameObject.SetActive(isShown);
    }

    public void UpdateAlpha()
    {
        // Reapplies the slider's current value through its own listeners without the user moving
        // it.
        alphaSlider.onValueChanged.Invoke(alphaSlider.value);
    }

    public void ShowWarning(string text)
    {
        modalPanel.Find("Text").GetComponent<Text>().text = text;
        modalPanel.gameObject.SetActive(true);
    }

    public void HideModal()
    {
        modalPanel.gameObject.SetActive(false);
    }

    public void ViewFromTop()
    {
        // Each preset passes a fixed triple to SetView; they differ in one component only.
        cameraMovement.SetView(90, 0, 0);
    }
    public void ViewFromLeft()
    {
        cameraMovement.SetView(0, 90, 0);
    }
    public void ViewFromRight()
    {
        cameraMovement.SetView(0, -90, 0);
    }
    public void ViewFromFront()
    {
        cameraMovement.SetView(0, 0, 0);
    }
    public void ViewFromBack()
    {
        cameraMovement.SetView(0, 180, 0);
    }

    /// <summary>
    /// Toggle show/hide for all floors
    /// </summary>
    public void SetShowFloors(bool show)
    {
        if (controller == null)
            return;

        foreach (Etaza e in controller.etaze)
        {
            e.ToggleVisibility(show);
        }

        // Rewrites the toggles so they show the new states.
        UpdateFloorViews(controller);
    }

    /// <summary>
    /// Refreshes the toggles in the list of floors
    /// </summary>
    public void SetShowBuildingParts(bool show)
    {
        if (controller == null)
            return;

        UpdateFloorViews(controller);
    }

    /// <summary>
    /// Toggles whether scroll view is rendered
    /// </summary>
    /// <param name="show"></param>
    public void SetShowList(bool show)
    {
        // The argument is inverted: passing true hides the list.
        isShown = !show;
        scrollRect.gameObject.SetActive(!show);
    }

    public void ToggleSettings()
    {
        settingsWindow.SetActive(!settingsWindow.activeSelf);
    }

    public void SetLabelFontSize(float size)
    {
        // Stored before the null check and truncated, so 72.9 becomes 72 even when nothing is
        // loaded.
        labelSize = (int)size;

        if (controller == null)
            return;

        // Labels show only at size 55 or more; 54.9 hides them, while 55 shows them at fontSize
        // 55.
        bool bSize = (size >= 55.0f);

        foreach(Etaza e in controller.etaze)
        {
            foreach(DelStavbe dS in e.deliStavbe)
            {
                // Parts without a number label object are skipped.
                if (dS.buildingPartNumber == null)
                    continue;

                dS.buildingPartNumber.SetActive(bSize);
                dS.buildingPartNumber.GetComponent<TextMesh>().fontSize = (int)size;
            }
        }
    }
}
