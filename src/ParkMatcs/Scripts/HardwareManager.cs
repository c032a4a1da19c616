/*
 * Relays controller input events to the in-game hardware items and collects motor speeds to send
 * back. Button events set every listed button's signal to 10 while pressed and to 0 otherwise.
 * Joystick and gyro values are passed to each listed receiver. Motor events only record a speed,
 * and LateUpdate sends both speeds at most once per frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class HardwareManager : MonoBehaviour
{
    [HideInInspector, LabelText("按钮X")]
    public List<ButtonX> m_btnX;

    [HideInInspector, LabelText("按钮O")]
    public List<ButtonO> m_btnO;

    [HideInInspector, LabelText("摇杆")]
    public List<Joystick> m_joystick;

    [HideInInspector, LabelText("陀螺仪")]
    public List<Gyro> m_gyro;

    /// <summary>
    /// Holds the latest left and right speeds. Each send carries both, so one side keeps its last
    /// value when only the other changes.
    /// </summary>
    sbyte speedMotorL;
    sbyte speedMotorR;
    bool isSendMotorData = false;

    private void Start() 
    {
        EventCenter.AddListener<bool>(EventType.BLE_BtnKeyOne, OnBtnKeyOneHandler);
        EventCenter.AddListener<bool>(EventType.BLE_BtnKeyTwo, OnBtnKeyTwoHandler);
        EventCenter.AddListener<Vector2>(EventType.BLE_Joystick, OnJoystickOneHandler);
        EventCenter.AddListener<Quaternion>(EventType.BLE_GyroPosture, OnGyroHandler);
        EventCenter.AddListener<int, sbyte>(EventType.BLE_MachineryCode, OnMotorHandler);
    }

    private void OnDestroy() 
    {
        EventCenter.RemoveListener(EventType.BLE_BtnKeyOne);
        EventCenter.RemoveListener(EventType.BLE_BtnKeyTwo);
        EventCenter.RemoveListener(EventType.BLE_Joystick);
        EventCenter.RemoveListener(EventType.BLE_GyroPosture);
        EventCenter.RemoveListener(EventType.BLE_MachineryCode);
    }

    public void OnBtnKeyOneHandler(bool isPress)
    {
        for (int i = 0; i < m_btnX.Count; i++)
        {
            m_btnX[i].SetSignalValue = isPress?10:0;
        }
    }

    public void OnBtnKeyTwoHandler(bool isPress)
    {
        for (int i = 0; i < m_btnO.Count; i++)
        {
            m_btnO[i].SetSignalValue = isPress ? 10 : 0;
        }
    }

    /// <summary>
    /// 右摇杆
    /// </summary>
    public void OnJoystickOneHandler(Vector2 joystickData)
    {
        for (int i = 0; i < m_joystick.Count; i++)
        {
            m_joystick[i].ReceiveJoystickData(joystickData);
        }
    }

    public void OnGyroHandler(Quaternion gyroData)
    {
        for (int i = 0; i < m_gyro.Count; i++)
        {
            Debug.Log("gyroData: " + gyroData);
            m_gyro[i].ReceiveGyroPosture(gyroData);
        }
    }

    public void OnMotorHandler(int sign, sbyte speed)
    {
        // Sign 1 means left; any other value updates the right motor.
        if( sign == 1)
            speedMotorL = speed;
        else
            speedMotorR = speed;
            
        isSendMotorData = true;
    }

    private void LateUpdate() 
    {
        // Several motor events in one frame collapse into a single broadcast. For example, L=20
        // followed by L=40 sends 40 with the previous right speed.
        if(isSendMotorData)
        {
            isSendMotorData = false;
            EventCenter.Broadcast(EventType.BLE_MachinerySend, speedMotorL, speedMotorR);
        }    
    }

}
