/*
 * Line is a wire from an ItemInput to an ItemOutput, drawn as a CurvedLine3D. Drawing takes three
 * steps: StartDrawLine, then DrawLine with each pointer position, then FinshDrawLine.
 * FinshDrawLine adds the line to both ends' line lists, reparents curveEnd to the output, and
 * builds the mesh and the capsule collider. SetDiffValue passes values on to the output. Selecting
 * the line shows a delete button at the midpoint of path points 1 and 2, and RemoveLine unlinks
 * the line and destroys it; locked lines cannot be selected for deletion.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BelneVik.CurvedLine;

public class Line : MonoBehaviour
{
    public ItemInput start;
    public ItemOutput end;
    public Transform curveEnd;
    public Transform endSphere;
    Button deleteBtn;
    public CapsuleCollider m_collider;

    public bool isLock;
    public bool isLockEndSphere;
    public Material lockMat;
    public Material endSphereLockMat;

    [HideInInspector] public CurvedLine3D curve;

    public void LockEndSphere()
    {
        isLockEndSphere = true;
        endSphere.GetComponent<MeshRenderer>().material = endSphereLockMat;
    }

    private void Awake()
    {
        curve = transform.GetComponent<CurvedLine3D>();
        deleteBtn = transform.Find("Canvas/Button").GetComponent<Button>();
    }

    private void Start()
    {
        if (isLock) curve.material = lockMat;
    }

    /// <summary>
    /// While end is unassigned, for example during drawing, setting a value does nothing.
    /// </summary>
    public int SetDiffValue
    {
        set
        {
            if (end) end.SetSignalValue = value;
        }
    }

    public void InitLine()
    {
        curve.NewMesh();
        RefreshCollider();
    }

    public void StartDrawLine()
    {
        curve.NewMesh();
        // The second-to-last path point is placed 0.2 above its parent's origin.
        curve.paths[curve.paths.Length - 2].localPosition = new Vector3(0, 0.2f, 0);
    }

    public void DrawLine(Vector3 pos)
    {
        // The last path point follows the pointer in world space.
        curve.paths[curve.paths.Length - 1].position = pos;
    }

    public void FinshDrawLine(ItemInput itemInput, ItemOutput itemOutput)
    {
        start = itemInput;
        end = itemOutput;

        end.LineInput.Add(this);
        start.LineOutput.Add(this);

        // Under the output, curveEnd follows that item when it moves; RemoveLine puts curveEnd
        // back under the line before destroying it, so it is destroyed along with the line.
        curveEnd.SetParent(itemOutput.transform);
        endSphere.GetComponent<Collider>().enabled = false;
        InitLine();

        // These calls come after both lists have been updated, so each end's wiring state already
        // counts the new line.
        start.SetCanWireState();
        end.SetCanWireState();

    }

    public void CheckedLine()
    {
        if (isLock)
        {
            ParkGameManager.Instance.ShowFloatTips("锁住的线不可编辑");
            return;
        }
        deleteBtn.transform.parent.gameObject.SetActive(true);
        deleteBtn.transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;
        deleteBtn.transform.parent.position = new Vector3(Mathf.Lerp(curve.paths[1].position.x, curve.paths[2].position.x, 0.5f), Mathf.Lerp(curve.paths[1].position.y, curve.paths[2].position.y, 0.5f), Mathf.Lerp(curve.paths[1].position.z, curve.paths[2].position.z, 0.5f));

        // UnCheckedLine clears this listener; calling CheckedLine again without it adds another
        // one.
        deleteBtn.onClick.AddListener(() =>
        {
            RemoveLine();
            ParkGameManager.Instance.inputManager.touchMode = InputManager.TouchModeType.none;
        });
    }

    public void RemoveLine()
    {
        Debug.Log("removeThisLine " + this);
        // The Contains checks let removal go ahead even if one side is already unlinked, but start
        // and end must both be assigned.
        if (start.LineOutput.Contains(this))
        {
            start.LineOutput.Remove(this);
            start.SetCanWireState();
        }
        if (end.LineInput.Contains(this))
        {
            end.LineInput.Remove(this);
            end.SetCanWireState();
        }
        ParkGameManager.Instance.closeLineMaskBtn.gameObject.SetActive(false);

        curveEnd.SetParent(transform);
        Destroy(gameObject);
    }

    public void UnCheckedLine()
    {
        deleteBtn.transform.parent.gameObject.SetActive(false);
        deleteBtn.onClick.RemoveAllListeners();
    }

    private void RefreshCollider()
    {
        m_collider.enabled = true;
        m_collider.transform.position = new Vector3(Mathf.Lerp(curve.paths[1].position.x, curve.paths[2].position.x, 0.5f), Mathf.Lerp(curve.paths[1].position.y, curve.paths[2].position.y, 0.5f), Mathf.Lerp(curve.paths[1].position.z, curve.paths[2].position.z, 0.5f));
        m_collider.center = Vector3.zero;
        m_collider.radius = 0.15f;
        // The capsule covers the segment between path points 1 and 2: it is centred on their
        // midpoint, its height equals their distance, and its radius is 0.15.
        m_collider.height = (curve.paths[1].position - curve.paths[2].position).magnitude;

        Vector3 line = curve.paths[2].position - curve.paths[1].position;
        m_collider.transform.forward = line;
        // After forward is pointed along the segment, a 90-degree turn about up lays the local x
        // axis along it.
        m_collider.transform.Rotate(Vector3.up, 90);
    }

    
}
