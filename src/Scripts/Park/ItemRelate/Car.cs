/*
 * Drives a rigidbody car along its local back axis with a force equal to its signal while run mode
 * is on. Awake freezes all rotation and position. Placing the car on tiles gives the game manager
 * a callback that swaps these constraints for ones that leave only X and Z position free, and
 * leaving the tiles withdraws that callback. The heading is one of four 90-degree steps chosen in
 * the item info panel and tweened into place. SaveState and LoadState store that index as text.
 */
using DG.Tweening;
using General;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Car : ItemOutput
{
    private int m_forwardID;
    private Rigidbody rig;
    private Vector3 carMove;
    private struct MyForward
    {
        public float rotateValue;
        public GameObject checkObj;
        public Button checkBtn;
    }
    private MyForward[] myForwards;
    [LabelText("移动速度")]
    public float speed = 0.2f;
    private System.Action m_addRigibodyCall;
    public int ForwardID
    {
        get => m_forwardID;
        set
        {
            m_forwardID = value;
            // Tweens local Y rotation to the chosen heading over 0.3 s. value must be 0–3, and
            // myForwards is only created in Start, so this setter needs Start to have run.
            transform.DOLocalRotate(Vector3.up * myForwards[value].rotateValue, 0.3f);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        rig = transform.GetComponent<Rigidbody>();
        rig.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
        m_addRigibodyCall = () => { rig.constraints = ~(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ); };
    }

    protected override void Start()
    {
        base.Start();
        // Index i maps to heading i*90 degrees: 0, 90, 180 and 270.
        myForwards = new MyForward[4];
        for (int i = 0; i < myForwards.Length; i++)
        {
            myForwards[i] = new MyForward();
            myForwards[i].rotateValue = i * 90;
        }

        if (ParkGameManager.Instance.levelModeControl)
        {
            canLevelModeDrag = false;
        }
    }

    public override void ShowItemInfo()
    {
        base.ShowItemInfo();
        string itemName = ParkGlobalManager.Instance.configManager.itemDic[(int)id].infoName;
        string infoContent = ParkGlobalManager.Instance.configManager.itemDic[(int)id].infoContent;

        // The callback receives the panel root; its first child must hold four children, each a
        // Button with a "check" child, in the same order as myForwards.
        ParkGameManager.Instance.OpenItemInfoUI(itemName, infoContent, modelName: "car", (Transform tf) =>
        {
            for (int i = 0; i < myForwards.Length; i++)
            {
                // The for-loop variable is shared across iterations, so the copy gives each click
                // listener its own index.
                int index = i;
                myForwards[index].checkObj = tf.GetChild(0).GetChild(index).Find("check").gameObject;
                myForwards[index].checkBtn = tf.GetChild(0).GetChild(index).GetComponent<Button>();
                // Clearing first keeps listeners added on an earlier opening of the panel from
                // stacking up.
                myForwards[index].checkBtn.onClick.RemoveAllListeners();
                myForwards[index].checkBtn.onClick.AddListener(() =>
                {
                    ForwardID = index;
                    for (int j = 0; j < myForwards.Length; j++)
                    {
                        // Only the chosen heading shows its check mark.
                        myForwards[j].checkObj.SetActive(ForwardID == j);
                    }
                });
                myForwards[index].checkObj.SetActive(ForwardID == i);
            }

            tf.gameObject.SetActive(true);
        });
    }

    private void LateUpdate()
    {
        if (ParkGameManager.Instance.runMode)
        {
            // Signal 3 gives a force of 3 along -forward, a negative signal pushes along forward,
            // and 0 adds no force.
            carMove = -transform.forward * GetSignalValue;
            rig.AddForce(carMove);
        }
    }

    public override string SaveState() { return ForwardID.ToString(); }

    public override void LoadState(string value) { ForwardID = int.Parse(value); }

    public override void TileUnRelate()
    {
        base.TileUnRelate();
        // Removes the same delegate instance that SetTiles handed over.
        if (ParkGameManager.Instance.rigidbodyConstraintsCall.Contains(m_addRigibodyCall))
        {
            ParkGameManager.Instance.rigidbodyConstraintsCall.Remove(m_addRigibodyCall);
        }
    }
    public override void SetTiles(GameTile targetTile, GameTile leftTile = null, GameTile rightTile = null)
    {
        base.SetTiles(targetTile, leftTile, rightTile);
        ParkGameManager.Instance.AddRigidbodyConstraintsCall(m_addRigibodyCall);
    }
}
