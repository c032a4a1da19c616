/*
 * Moves the attached object each frame by the held keys, with A/D and the arrow keys for sideways,
 * W/S and the arrow keys for forward and back, and E/Q for up and down.
 */
using UnityEngine;

namespace BelneVik.CurvedLine 
{
    public class CameraMove : MonoBehaviour
    {
        public float move_speed = 10f;

        void LateUpdate()
        {
            Vector3 move = Vector3.zero;

            if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
                move += Vector3.left;
            if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
                move += Vector3.right;
            if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
                move += Vector3.forward;
            if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
                move += Vector3.back;
            if (Input.GetKey(KeyCode.E))
                move += Vector3.up;
            if (Input.GetKey(KeyCode.Q))
                move += Vector3.down;

            // This caps the summed direction at length 1. For example, A plus W gives a magnitude
            // of about 1.41, which becomes 1, so diagonals are no faster. No keys gives a zero
            // vector and no movement.
            move = move.normalized * Mathf.Min(move.magnitude, 1f);
            transform.position += move * move_speed * Time.deltaTime;
        }
    }

}
