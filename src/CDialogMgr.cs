/*
 * Shows modal popup dialogs one at a time under the scene's popup panel, and holds back any that
 * arrive while one is up. AddModal creates the dialog from a prefab. If a dialog is already shown,
 * the new one is made inactive and pushed on a stack; otherwise showModal activates it, turns off
 * EasyTouch input and sets Time.timeScale. A CDialog button click records the choice, then plays
 * the UIPlayTween, or calls OnFinishPlay directly when there is none. OnFinishPlay calls EndModal,
 * which restores input and time scale and shows the most recently queued dialog, before the
 * matching Ok or Cancel event fires.
 */
using UnityEngine;
using System.Collections;

public class CDialog : MonoBehaviour
{
    public delegate void OnButtonEvent(CDialog dlg);
    private enum SelectButtonType
    {
        None,
        Ok,
        Cancel,
    }
    /// <summary>
    /// Set by the click handlers and read in OnFinishPlay to pick the event; while it is None,
    /// neither event is raised.
    /// </summary>
    SelectButtonType selectType;

    public enum ButtonType
    {
        OK,
        YES_NO,
    }
    public UILabel Title;
    public UILabel Message;

    protected UIPlayTween PlayDestory;
    
    public event OnButtonEvent eventButtonOk;
    public event OnButtonEvent eventButtonCancel;
    
    /// <summary>
    /// Each array is read at index 0 and 1, so it needs at least two entries; pairs are applied
    /// only in Start, so pairs added after Start are never applied.
    /// </summary>
    System.Collections.Generic.List<string[]> childLabelMessage = new System.Collections.Generic.List<string[]>();

    protected virtual void Start()
    {
        PlayDestory = GetComponent<UIPlayTween>();

        foreach (string[] label in childLabelMessage)
        {
            TalsaVan.CExtension.SetChildLabel(gameObject, label[0], label[1]);
        }
    }

    public void OnButtonOkClick()
    {
        selectType = SelectButtonType.Ok;
        if (PlayDestory != null)
            PlayDestory.Play(true);
        else
            OnFinishPlay();
    }

    public void OnButtonCancelClick()
    {
        selectType = SelectButtonType.Cancel;
        if (PlayDestory != null)
            PlayDestory.Play(true);
        else
            OnFinishPlay();
    }

    public void OnFinishPlay()
    {
        // EndModal runs before the handlers, so a queued dialog is already shown when they run,
        // and a dialog opened from a handler is shown at once only if nothing was queued.
        CDialogMgr.Instance.EndModal(this);
        Destroy(gameObject);

        if (eventButtonOk != null && selectType == SelectButtonType.Ok)
            eventButtonOk(this);
        else if (eventButtonCancel != null && selectType == SelectButtonType.Cancel)
            eventButtonCancel(this);
    }

    public void AddChildLabel(string[] message)
    {
        childLabelMessage.Add(message);
    }
}

public class CDialogMgr : CSingleton<CDialogMgr>
{
    public GameObject CommonDialogPrefab;
    public GameObject DummyDialogPrefab;
    private GameObject dialogParent;
    /// <summary>
    /// True while currentDialog is the dialog on screen; AddModal reads it to decide between
    /// showing and queuing.
    /// </summary>
    private bool isShowModal;
    private GameObject currentDialog;
    public int Depth = 100;
    public float ZDepth = -400f;

    protected override void Awake()
    {
        base.Awake();

        dialogParent = GameObject.Find("UI Root/PopupPanel");
    }

    void OnLevelWasLoaded(int level)
    {
        // The stored panel belonged to the old scene, so the panel is looked up again in the new
        // one.
        dialogParent = GameObject.Find("UI Root/PopupPanel");
        // A dialog still up went with the old scene, so its modal state goes too.
        ClearDialog();
    }

    /// <summary>
    /// The default timeScale of 0 pauses the game while the dialog shows. Returns null when there
    /// is no panel, the prefab is null or AddChild fails; a queued dialog is still returned, but
    /// inactive.
    /// </summary>
    public CDialog AddModal(GameObject dialogPrefab, float timeScale = 0)
    {
        if (null == dialogParent)
            return null;

        if (null == dialogPrefab)
            return null;

        GameObject newObj = NGUITools.AddChild(dialogParent, dialogPrefab);

        if (null == newObj)
            return null;

        // 가장 위에서 보여지도록 depth설정
        NGUITools.AdjustDepth(newObj, Depth);
        // The stack makes the most recently queued dialog the next one shown.
        if (isShowModal)
        {
            CShowDialogInfo info = new CShowDialogInfo();
            info.prefab = newObj;
            info.timeScale = timeScale;
            dialogStack.Push(info);
            newObj.SetActive(false);
        }
        else
        {
            showModal(newObj, timeScale);
        }

        return newObj.GetComponent<CDialog>();
    }
    /// <summary>
    /// Time scale from before the current dialog, restored by EndModal.
    /// </summary>
    private float _timeScale = 1f;
    void showModal(GameObject dialog, float timeScale)
    {
        dialog.SetActive(true);
        dialog.transform.localPosition = new Vector3(0f, 0f, ZDepth);
        currentDialog = dialog;
        isShowModal = true;

        if (EasyTouch.instance != null)
        {
            EasyTouch.SetEnabled(false);
        }

        // With the game at 1 and a dialog at 0, this stores 1 and sets 0. When a queued dialog
        // follows, EndModal first restores 1 and showModal stores that 1 again, so a chain of
        // dialogs still ends at 1.
        _timeScale = Time.timeScale;
        Time.timeScale = timeScale;
    }

    public void ClearDialog()
    {
        // Emptying the queue first stops EndModal from popping another dialog.
        dialogStack.Clear();
        if (isShowModal)
            EndModal(currentDialog != null ? currentDialog.GetComponent<CDialog>() : null);
    }

    System.Collections.Stack dialogStack = new System.Collections.Stack();
    public void EndModal(CDialog dialog)
    {
        // The argument is not read; whichever dialog is current is ended.
        isShowModal = false;        
        currentDialog = null;

        if (EasyTouch.instance != null)
        {
            EasyTouch.SetEnabled(true);
        }
        Time.timeScale = _timeScale;

        if (0 < dialogStack.Count)
        {
            // Only CShowDialogInfo objects are pushed, so this cast does not give null here.
            CShowDialogInfo info = dialogStack.Pop() as CShowDialogInfo;
            showModal(info.prefab, info.timeScale);
        }
    }

    public CDialog ShowDummy(float timeScale = 0)
    {
        if (null == DummyDialogPrefab)
            return null;

        CDialog dlg = AddModal(DummyDialogPrefab, timeScale);
        return dlg;
    }

    public CDialog ShowCommon(string title, string message, CDialog.OnButtonEvent okFunction = null, CDialog.OnButtonEvent cancelFunction = null, CDialog.ButtonType type = CDialog.ButtonType.YES_NO, float timeScale = 0)
    {
        if (null == CommonDialogPrefab)
            return null;

        CDialog dlg = AddModal(CommonDialogPrefab, timeScale);
        if (null == dlg)
            return null;

        // OK shows only the centred button; YES_NO shows the OK and Cancel pair.
        if (type == CDialog.ButtonType.OK)
        {
            TalsaVan.CExtension.SetChildActive(dlg.gameObject, "OkCenterButton", true);
            TalsaVan.CExtension.SetChildActive(dlg.gameObject, "OkButton", false);
            TalsaVan.CExtension.SetChildActive(dlg.gameObject, "CancelButton", false);
        }
        else if (type == CDialog.ButtonType.YES_NO)
        {
            TalsaVan.CExtension.SetChildActive(dlg.gameObject, "OkCenterButton", false);
            TalsaVan.CExtension.SetChildActive(dlg.gameObject, "OkButton", true);
            TalsaVan.CExtension.SetChildActive(dlg.gameObject, "CancelButton", true);
        }
        dlg.Title.text = title;
        dlg.Message.text = message;
        // These run after AddModal, so a queued, inactive dialog gets its text and handlers too.
        dlg.eventButtonOk += okFunction;
        dlg.eventButtonCancel += cancelFunction;

        return dlg;
    }
    public class CShowDialogInfo
    {
        /// <summary>
        /// Holds the created dialog object, not the prefab.
        /// </summary>
        public GameObject prefab;
        public float timeScale;
    }
}
