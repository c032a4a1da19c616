/*
 * Note plays the audio clip of the selected myNote entry whenever it receives a positive signal,
 * and punches its model downward. ID picks the entry and updates the label and the clip together.
 * ShowItemInfo opens the info panel and wires one button per note, so choosing a note sets ID and
 * closes the menu. SaveState and LoadState keep ID as plain text.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Note : ItemOutput
{
    public List<MyNote> myNote;
    /// <summary>
    /// MyNote is a struct, so reading it from the list gives a copy; checkObj and checkBtn are
    /// filled in when the menu opens and must be written back.
    /// </summary>
    [System.Serializable]
    public struct MyNote
    {
        public int noteID;
        public string noteName;
        public AudioClip noteClip;
        [HideInInspector] public GameObject checkObj;
        [HideInInspector] public Button checkBtn;
    }

    [Sirenix.OdinInspector.LabelText("打开选单按钮")]
    public Button menuBtn;
    [Sirenix.OdinInspector.LabelText("音符字母")]
    public Text noteText;

    AudioSource m_audio;

    int m_ID;
    public int ID
    {
        get { return m_ID; }
        // value must be a valid index into myNote, and m_audio must already exist, which holds
        // because Awake runs before Start sets ID to 0.
        set
        {
            m_ID = value;
            noteText.text = myNote[value].noteName;
            m_audio.clip = myNote[value].noteClip;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        m_audio = transform.GetComponent<AudioSource>();
    }

    protected override void Start()
    {
        base.Start();
        ID = 0;
    }

    public override void ShowItemInfo()
    {
        string infoName = ParkGlobalManager.Instance.configManager.itemDic[(int)id].infoName;
        string infoContent = ParkGlobalManager.Instance.configManager.itemDic[(int)id].infoContent;

        ParkGameManager.Instance.OpenItemInfoUI(infoName, infoContent, "note", (tf) =>
        {
            for (int i = 0; i < myNote.Count; i++)
            {
                // The index is copied so that each click lambda captures its own value rather than
                // the shared loop variable.
                int index = i;
                MyNote _note = myNote[index];

                _note.checkObj = tf.GetChild(index).Find("check").gameObject;
                _note.checkBtn = tf.GetChild(index).GetComponent<Button>();

                _note.checkBtn.onClick.RemoveAllListeners();
                _note.checkBtn.onClick.AddListener(() =>
                {
                    ID = index;
                    for (int j = 0; j < myNote.Count; j++)
                    {
                        // Every entry already has its checkObj by this point, because clicks can
                        // only happen after the setup loop has finished.
                        myNote[j].checkObj.SetActive(ID == j);
                    }

                    tf.gameObject.SetActive(false);
                    // The click closes both the note list and its grandparent container.
                    tf.parent.parent.gameObject.SetActive(false);
                });
                // Without this write-back, the list would keep entries with no checkObj and the
                // click handler would fail.
                myNote[index] = _note;

                _note.checkObj.SetActive(ID == index);
            }

            tf.gameObject.SetActive(true);

        });

    }

    public override int SetSignalValue
    {
        set
        {
            base.SetSignalValue = value;
            // Zero and negative values are stored but make no sound. DOKill stops any running
            // tween on the model before a new 0.3-second punch starts.
            if (GetSignalValue > 0)
            {
                m_audio.Play();
                showModel.DOKill();
                showModel.DOPunchPosition(new Vector3(0, -0.17f, 0), 0.3f);
            }

        }
    }

    public override string SaveState()
    {
        return ID.ToString();
    }

    public override void LoadState(string value)
    {
        // int.Parse throws if the saved text is not a number.
        ID = int.Parse(value);
    }
}
