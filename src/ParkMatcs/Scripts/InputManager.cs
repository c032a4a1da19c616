/*
 * Drives editing by touch or mouse, and in run mode forwards the Bluetooth controller's state to
 * the game. Update reads the press each frame and routes it by touchMode. From none, DetectRay
 * picks a line end, a line or an item, and switches to drawing, line selection or a delayed item
 * drag. Release finishes any drag or line and resets the mode. LateUpdate pans and pinch-zooms the
 * virtual camera only while the mode is none or dragCamera, so a press that picks nothing in
 * Update becomes a camera drag in the same frame. hit is shared by these steps and cleared on
 * every release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Cinemachine;
using Sirenix.OdinInspector;

public class InputManager : MonoBehaviour
{
    /// <summary>
    /// UI marks the wait before an item drag, and lineUI marks a selected line. Update's switch
    /// handles neither, so the press does nothing more until release resets the mode to none.
    /// </summary>
    public enum TouchModeType
    {
        none,
        drawLine,
        dragItem,
        dragCamera,
        UI,
        lineUI
    }


    [LabelText("拖地板速度")]
    public float dragCameraSpeed = 0.2f;

    [LabelText("相机最小视野")]
    public float minDistance = 3.5f;

    [LabelText("相机最大视野")]
    public float maxDistance = 7f;

    /// <summary>
    /// Read as [minX, maxX, minZ, maxZ] for the camera offset, so it must hold at least four
    /// values.
    /// </summary>
    [LabelText("相机限位，左右上下")]
    public float[] cameraDragLimit;

    private Vector3 lastMouse = Vector3.zero;

    /// <summary>
    /// Accumulated camera local position; y is never clamped.
    /// </summary>
    private Vector3 pivotOffset = Vector3.zero;

    /// <summary>
    /// Height a dragged item is lifted to; release lowers it to 0.
    /// </summary>
    private float dragHeight = 0.5f;

    // 划线文件
    Line m_line = null;
    bool drawing = false;
    /// <summary>
    /// True only while the line end sits on a valid target. On release it decides whether the new
    /// line is kept or destroyed.
    /// </summary>
    bool drawFinish = false;

    // 划线命中的某项
    ItemInput hitItem = null;
    /// <summary>
    /// Set by CanDrawLine on every test, including failed ones. It is read on release only when
    /// drawFinish is true.
    /// </summary>
    ItemOutput hitTargetItem = null;
    Vector3 hitPos = Vector3.zero;
    Line checkedLine = null;

    // 拖动命中的某项
    ItemBase dragItem = null;
    Vector3 itemLastPos = Vector3.zero; // 拖动的对象，拖动前的坐标

    // 拖动命中的某个地板
    GameTile gameTile = null;
    /// <summary>
    /// Last valid tile under the dragged item, or the item's own first tile when the drag starts on
    /// the board. It becomes null after the item passes over a non-tile surface.
    /// </summary>
    GameTile lastGameTile = null;

    // 手柄 X,Y,Z
    float joyX;
    float joyY;
    Vector2 joystickData = Vector2.zero;
    float gyroX;
    float gyroY;
    float gyroZ;
    Quaternion gyroData;


    // 触摸模式
    [HideInInspector]
    public TouchModeType touchMode = TouchModeType.none;
    Ray ray, rayTarget;
    /// <summary>
    /// hit is the target chosen at press time. DrawLine, CheckLine, StartDragItem and the release
    /// code reuse it until release clears it.
    /// </summary>
    RaycastHit hit, hitTarget;
    RaycastHit[] allHit;

    // 组件
    EventSystem eventSystem;
    GraphicRaycaster graphicRaycaster;
    Sequence dragSequence;
    BLEController bleController;
    Touch oldTouch1;   //上次触摸点1(手指1)
    Touch oldTouch2;   //上次触摸点2(手指2)
    CinemachineVirtualCamera virCamera;
    bool isDrag;
    bool isZoom;
    bool isDragItemOnBoard = false;
    Tween dragTween;

    // =============
    // 初始化组件
    // ============
    void Start()
    {
        // Both the motor listener and the final motor stop depend on the controller being present.
        bleController = ParkGlobalManager.Instance.bLEController;
        if (bleController != null)
        {
            EventCenter.AddListener<sbyte, sbyte> (EventType.BLE_MachinerySend, OnMachinerySendHandler);
        }
        virCamera = Camera.main.GetComponent<CinemachineBrain>().ActiveVirtualCamera.VirtualCameraGameObject.transform.GetComponent<CinemachineVirtualCamera>();
        eventSystem = EventSystem.current;
        graphicRaycaster = transform.Find("Canvas").GetComponent<GraphicRaycaster>();
        dragSequence = DOTween.Sequence();

        //初始化关闭划线按钮监听
        ParkGameManager.Instance.closeLineMaskBtn.onClick.AddListener(() =>
        {
            // The close button deselects the chosen line and hides itself.
            if (checkedLine)
            {
                checkedLine.UnCheckedLine();
                checkedLine = null;
                ParkGameManager.Instance.closeLineMaskBtn.gameObject.SetActive(false);
            }
        });
    }

    private void OnDestroy() 
    {
        // After unsubscribing, zero is sent to both motors so they stop when this object goes
        // away.
        EventCenter.RemoveListener<sbyte, sbyte> (EventType.BLE_MachinerySend, OnMachinerySendHandler);
        if (bleController != null)
        {
            OnMachinerySendHandler(0,0);
        }
    }

    // 相机处理
    private void LateUpdate()
    {
        // 手势
        if (touchMode == TouchModeType.none || touchMode == TouchModeType.dragCamera)
        {
            float touchZoom = 0;

            // 缩放
            if (Input.touchCount == 2)
            {
                Touch newTouch1 = Input.GetTouch(0);
                Touch newTouch2 = Input.GetTouch(1);

                //新增的点  
                if (newTouch2.phase == TouchPhase.Began)
                {
                    // When a second finger has just landed, only the baselines are stored and no
                    // zoom is applied that frame.
                    oldTouch2 = newTouch2;
                    oldTouch1 = newTouch1;
                }
                else
                {
                    //计算老的两点距离和新的两点间距离，变大要放大模型，变小要缩放模型  
                    float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
                    // For example, fingers moving 30 px further apart give 0.03. That passes the
                    // 0.02 threshold and lowers the orthographic size by 0.03, clamped to
                    // minDistance..maxDistance. Changes under 20 px per frame are ignored.
                    float newDistance = Vector2.Distance(newTouch1.position, newTouch2.position);

                    //两个距离之差，为正表示放大手势， 为负表示缩小手势  
                    touchZoom = (newDistance - oldDistance) / 1000f;

                    //记住最新的触摸点，下次使用  
                    oldTouch1 = newTouch1;
                    oldTouch2 = newTouch2;
                }
            }

            // 更新缩放、平移状态
            isZoom = Mathf.Abs(touchZoom) > 0.02f;
            if (isZoom)
            {
                float orthographicSize = virCamera.m_Lens.OrthographicSize - touchZoom;

                virCamera.m_Lens.OrthographicSize = Mathf.Clamp(orthographicSize, minDistance, maxDistance);
            }

            bool click = Input.GetMouseButton(0);
            if (click)
            {
                touchMode = TouchModeType.dragCamera;
                Vector3 delta = Vector3.zero;

                // The first frame of a press only records the pointer, so the camera does not jump
                // by the distance since the last press.
                if (!isDrag) // 起始
                {
                    lastMouse = Input.mousePosition;
                    isDrag = true;
                }
                else
                {
                    delta = Input.mousePosition - lastMouse;
                    lastMouse = Input.mousePosition;

                    // The camera moves opposite to the pointer. With 100 px right, deltaTime 0.016
                    // and speed 0.2, the offset shifts 0.32 units along -right, and the result is
                    // then clamped on x and z.
                    pivotOffset -= (virCamera.transform.right * delta.x + virCamera.transform.up * delta.y) * Time.deltaTime * dragCameraSpeed;
                    pivotOffset = new Vector3(Mathf.Clamp(pivotOffset.x, cameraDragLimit[0], cameraDragLimit[1]), pivotOffset.y, Mathf.Clamp(pivotOffset.z, cameraDragLimit[2], cameraDragLimit[3]));
                    virCamera.transform.DOLocalMove(pivotOffset, 0.1f); // 移动相机的中心坐标
                }
            }

            // 重置状态
            if (Input.GetMouseButtonUp(0))
            {
                isDrag = false;
                touchMode = TouchModeType.none;
            }
        }
    }

    /// <summary>
    /// 打开划线菜单
    /// </summary>
    void CheckLine()
    {
        // The line collider is a child of its Line. The selected line stays in checkedLine until
        // the close button clears it.
        if (hit.transform.parent.TryGetComponent<Line>(out checkedLine))
        {
            checkedLine.CheckedLine();
            ParkGameManager.Instance.closeLineMaskBtn.gameObject.SetActive(true);
        }
    }

    // 划线
    void DrawLine()
    {
        if (drawing == false) // 没有开始划线
        {
            // Start-point colliders sit two levels below their Line. The gesture is cancelled if
            // the end is locked, or if the start item is off the board or has no first output
            // line.
            if (hit.transform.parent.parent.TryGetComponent<Line>(out Line line)) // 必须是初始划线端
            {
                if (line.isLockEndSphere)
                {
                    ParkGameManager.Instance.ShowFloatTips("线输入端锁住");
                    touchMode = TouchModeType.none;
                    return;
                }

                hitItem = line.start;

                if (!hitItem.isOnBoard || hitItem.LineOutput[0] == null) // 必须在地图出线，连线数量正常
                {
                    touchMode = TouchModeType.none;
                    return;
                }

                // A clone follows the pointer, not the original line, and is kept only if release
                // happens on a valid target.
                m_line = Instantiate(line, line.transform.parent);
                m_line.StartDrawLine();
                drawing = true;
            }
        }
        else // 开始划线
        {
            rayTarget = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(rayTarget, out hitTarget, 3000, 1792))
            {
                hitPos = hitTarget.point;
                drawFinish = false;

                // A valid target snaps the end to its connector; otherwise the end follows the raw
                // hit point. A frame with no hit leaves the line in place but marks it unfinished.
                if (CanDrawLine(hitTarget)) // 光标落在合法的物体上
                {
                    hitPos = hitTargetItem.connector.position; // 将划线终点调整到接驳口
                    drawFinish = true;
                }

                m_line.DrawLine(hitPos);
            }
            else
            {
                drawFinish = false;
            }
        }
    }

    // 是否可以画线到目标上
    bool CanDrawLine(RaycastHit target)
    {
        // 光标落在某个物体上
        if (target.transform.TryGetComponent<ItemOutput>(out hitTargetItem) && target.transform != hit.transform && hitTargetItem.isOnBoard)
        {
            // 目标物体是否能被连线
            for (int i = 1; i < hitItem.LineOutput.Count; i++)
            {
                // Reached only for an on-board ItemOutput that is not the pressed collider. The
                // loop starts at 1, so LineOutput[0] is never compared. A target already at the
                // end of any later line is rejected, so the same pair is not wired twice.
                if (hitTargetItem == hitItem.LineOutput[i].end) // 过滤已连物体
                    return false;
            }

            // 只允许另一个逻辑口连线和自己的上级逻辑器
            if (target.transform.TryGetComponent<LogicHole>(out LogicHole logicHole) && logicHole.m_logic == hitItem)
                return false;

            // The LogicHole check above refuses a hole owned by the item being wired from; this
            // check refuses targets flagged CantWire.
            if (hitTargetItem.CantWire) // 能不能被连线
                return false;

            return true;
        }
        return false;
    }

    // 射线探测
    void DetectRay()
    {
        bool isLinePoint = false;
        //检测UI是否点击
        if (CheckIsRaycastUI())  return;
        // Reached only when the press misses this Canvas's UI; a UI press leaves touchMode
        // unchanged.
        allHit = Physics.RaycastAll(ray, 3000, 513);

        // 优先级判断：连接线 => 线接驳口 => 物件
        for (int i = 0; i < allHit.Length; i++)
        {
            // A LinePoint hit always replaces the current choice. A Line or Item is taken only if
            // nothing was chosen yet, so between those two the one earlier in allHit wins.
            if (allHit[i].transform.tag == "LinePoint")
            {
                hit = allHit[i];
                isLinePoint = true;
            }
            else if((allHit[i].transform.tag == "Line") && !isLinePoint)
            {
                hit = allHit[i];
                isLinePoint = true;
            }
            else if((allHit[i].transform.tag == "Item") && !isLinePoint)
            {
                hit = allHit[i];
                isLinePoint = true;
            }
        }

        // If nothing is chosen, touchMode stays none and LateUpdate turns the press into camera
        // panning.
        if (hit.collider != null)
        {
            switch (hit.transform.tag)
            {
                case "LinePoint":
                    touchMode = TouchModeType.drawLine;
                    DrawLine();
                    break;

                case "Line":
                    CheckLine();
                    touchMode = TouchModeType.lineUI;
                    break;

                case "Item":
                    // Holding for 0.3 s starts a drag. Releasing sooner cancels the invoke and
                    // opens the item's info panel instead.
                    Invoke("StartDragItem", 0.3f); // 模式切换延迟，避免划线失败转为拖动导致体验不佳
                    touchMode = TouchModeType.UI;
                    break;
            }
        }
    }

    // 开始移动物体
    void StartDragItem()
    {
        dragItem = hit.transform.GetComponent<ItemBase>();
        // 只有关卡模式下面起作用
        if (ParkGameManager.Instance.levelModeControl && !dragItem.canLevelModeDrag)
        {
            // In level mode, an item flagged as not draggable shows this tip and ends the gesture.
            ParkGameManager.Instance.ShowFloatTips("该物体在关卡模式下不能拖动！");
            touchMode = TouchModeType.none;
            return;
        }
        touchMode = TouchModeType.dragItem;
        isDragItemOnBoard = dragItem.isOnBoard;
        lastGameTile = isDragItemOnBoard ? dragItem.Tiles[0] : null;
        // The item is unlinked before any tile test so that its own tiles count as free in
        // CanDragItem.
        dragItem.TileUnRelate(); // 解除地图关系先
        itemLastPos = dragItem.transform.position;
        dragTween = hit.transform.DOMoveY(dragHeight, 0.2f); // 将物件抬高
        // Every tween is appended to the single sequence created in Start.
        dragSequence.Append(dragTween); // 添加到队列
    }

    //物体在地图上移动
    void OnDragItem()
    {
        if (Physics.Raycast(ray, out hitTarget, 3000, 256))
        {
            if(hitTarget.transform.TryGetComponent<GameTile>(out GameTile tile))
            {
                // A tile that fails the check leaves the item and gameTile unchanged, so the item
                // stays over the last valid tile.
                if (CanDragItem(tile))
                {
                    dragTween = dragItem.transform.DOMove(new Vector3(tile.transform.position.x, dragHeight, tile.transform.position.z), 0.2f); // 将物件移动到最近的地板
                    dragSequence.Append(dragTween); // 添加到队列
                    gameTile = tile;
                    lastGameTile = tile;
                }
            }
            else
            {
                // Over any non-tile surface, the item follows the hit point freely and both tile
                // fields are cleared.
                dragTween = dragItem.transform.DOMove(new Vector3(hitTarget.point.x, dragHeight, hitTarget.point.z), 0.2f);
                dragSequence.Append(dragTween);
                gameTile = null;
                lastGameTile = null;
            }
         }
    }

    /// <summary>
    /// 物体是否可以放置到某个地图上
    /// </summary>
    bool CanDragItem(GameTile m_tile)
    {
        // The anchor column must lie inside the item's inclusive border range, and the tile must
        // be empty. For example, border (1,9) rejects columns 0 and 10.
        if (m_tile.ID.x < dragItem.border.x || m_tile.ID.x > dragItem.border.y || m_tile.item != null)
        {
            return false;
        }
        // Width 2 also needs the left neighbour free, and width 3 needs the right one too. At
        // column 0 both neighbour checks are skipped, and the right check is also skipped at
        // column 10.
        if (dragItem.size.x > 1 && m_tile.ID.x != 0)
        {
            if (ParkGameManager.Instance.boardManager.tiles[m_tile.ID.x - 1, m_tile.ID.y].item != null)
            {
                return false;
            }
            if (dragItem.size.x > 2 && m_tile.ID.x != 10)
            {
                if (ParkGameManager.Instance.boardManager.tiles[m_tile.ID.x + 1, m_tile.ID.y].item != null)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 判断是否碰UI
    /// </summary>
    bool CheckIsRaycastUI()
    {
        //需要构建一个点击事件传入Raycast方法里，point是点击的坐标  
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current)
        {
            pressPosition = Input.mousePosition,
            position = Input.mousePosition
        };

        //UI射线检测结果  
        var list = new System.Collections.Generic.List<RaycastResult>();
        graphicRaycaster.Raycast(pointerEventData, list);

        //如果碰撞检测成功  
        return list.Count > 0;
    }

    // =============
    // 按钮与物体交互
    // =============
    void Update()
    {
        // Editing input is read only outside run mode; in run mode the controller state is
        // broadcast instead.
        if(!ParkGameManager.Instance.runMode)
        {
            if (Input.GetMouseButton(0))
            {
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                switch (touchMode)
                {
                    case TouchModeType.none:
                        DetectRay();
                        break;
                    case TouchModeType.drawLine:
                        DrawLine();
                        break;
                    case TouchModeType.dragItem:
                        OnDragItem();
                        break;
                }
            }
            // 结束
            if (Input.GetMouseButtonUp(0))
            {
                if (touchMode == TouchModeType.dragItem)
                {
                    // When released off the board, a storage item tweens back to where it was
                    // taken. An on-board item whose last surface was not a tile is discarded.
                    // Otherwise the item is lowered and relinked to its last valid tile.
                    if (gameTile == null) // 不在地板上，就回到拖动前的位置
                    {
                        if (!isDragItemOnBoard) // 来自于仓库
                        {
                            dragTween = dragItem.transform.DOMove(itemLastPos, 0.2f).SetEase(Ease.OutQuad);
                            dragSequence.Append(dragTween);
                        }
                        else if (lastGameTile == null) // 没有合法位置
                        {
                            dragItem.DiscardItem();
                        }
                        else // 恢复原位
                        {
                            // Only y is tweened; x and z stay where the drag left them.
                            dragTween = dragItem.transform.DOMove(new Vector3(dragItem.transform.position.x, 0, dragItem.transform.position.z), 0.2f).SetEase(Ease.OutQuad);
                            dragSequence.Append(dragTween);
                            ParkGameManager.Instance.boardManager.TileRelate(dragItem, lastGameTile);
                        }
                    }
                    else
                    {
                        dragTween = dragItem.transform.DOMoveY(0, 0.2f).SetEase(Ease.OutQuad); // 将物件放下
                        dragSequence.Append(dragTween);
                        ParkGameManager.Instance.boardManager.TileRelate(dragItem, gameTile); // 将接驳点放在地板正中间

                        // 来自于右侧仓库区
                        if (!isDragItemOnBoard)
                        {
                            // Taking an item from storage spawns a fresh copy at the original
                            // storage position, which refills that slot.
                            ParkGameManager.Instance.boardManager.LoadItemOnStorage(dragItem, itemLastPos); // 在右侧仓库区再生成一个新的物体
                        }
                    }
                    gameTile = null;
                    lastGameTile = null;
                }

                // A line drag ends here whether or not it reached a target.
                if (drawing) // 未松手时拖动线段
                {
                    touchMode = TouchModeType.none;
                    drawing = false;
                    if (drawFinish)
                    {
                        m_line.FinshDrawLine(hitItem, hitTargetItem);
                    }
                    else
                    {
                        Destroy(m_line.gameObject);
                    }
                    drawFinish = false;
                    m_line = null;
                }
                touchMode = TouchModeType.none;
                // If the invoke is still pending, the item was released within 0.3 s, so the press
                // is treated as a tap.
                if (IsInvoking("StartDragItem"))
                {
                    CancelInvoke("StartDragItem");
                    touchMode = TouchModeType.none;
                    //打开选择不同模式界面
                    hit.transform.GetComponent<ItemBase>().ShowItemInfo();
                }
                // Clearing hit makes the next press start with no target.
                hit = new RaycastHit();
                return;
            }
        }
        else if (bleController != null)
        {
            // These are sent every frame, not only on change. HardwareManager's listeners pass
            // them on to the in-game buttons, joystick and gyro.
            EventCenter.Broadcast(EventType.BLE_BtnKeyOne, bleController.ButtonXDown);
            EventCenter.Broadcast(EventType.BLE_BtnKeyTwo, bleController.ButtonODown);
            EventCenter.Broadcast(EventType.BLE_Joystick, bleController.Joystick);
            EventCenter.Broadcast(EventType.BLE_GyroPosture, bleController.GyroPosture);
        }
    }

    void OnMachinerySendHandler(sbyte speedMotorL, sbyte speedMotorR)
    {
        bleController.SendBleMachineryData(speedMotorL, 0, speedMotorR, 0);
    }
}
