/*
 * Ball the player spins by dragging and then taps. A release without a drag pauses the ball, stops
 * its motion and raycasts from the pointer. It raises TargetHit if any collider named "Sphere" is
 * hit, otherwise TargetMiss. It also records the ball's distance to Button, which
 * GetTargetDistance reports relative to the Reference distance measured in Awake. Reset puts the
 * ball back and unpauses it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class GameBall : MonoBehaviour
{
  public UnityEvent TargetHit;
  public UnityEvent TargetMiss;
  public GameObject Button;
  public GameObject Reference;

  private readonly float SPEED = 0.05f;
  /// <summary>
  /// Pixels the pointer must travel from the press point before it counts as a drag; shorter
  /// movements end as a tap.
  /// </summary>
  private readonly float DRAG_DISTANCE = 50;
  private Vector3 lastMousePosition;

  private double targetDistance;
  private double referenceDistance;
  private Rigidbody rigid;

  private bool paused;
  private bool calibrated;

  private bool dragging;

  private float reportDelay;

  private void Awake()
  {
    transform.localPosition = new Vector3(0, 0, 0);

    if (!calibrated)
    {
      calibrated = true;
      rigid = GetComponent<Rigidbody>();
      rigid.MovePosition(new Vector3(0, 0, 0));

      Vector3 from = transform.position;
      Vector3 to = Reference.transform.position - from;
      // Distances use only X and Y, ignoring depth.
      referenceDistance = Math.Sqrt(to.x * to.x + to.y * to.y);
    }
  }

  private void OnMouseDown()
  {
    Debug.Log("OnMouseDown");
    lastMousePosition = Input.mousePosition;
  }

  private void OnMouseDrag()
  {
    if (paused)
      return;

    // The offset is measured from the press point, which is never updated during the drag, so
    // torque each frame grows with the total drag distance.
    Vector3 mouseDrag = Input.mousePosition - lastMousePosition;

    if (dragging)
    {
      Debug.Log("DRAGGING " + mouseDrag);

      float t = Time.deltaTime;
      // Example: 100 pixels to the right at a 0.02 second frame gives y = -0.05 * 100 * 0.02 =
      // -0.1. Horizontal drags spin the ball about Y, vertical drags about X.
      float y = -SPEED * mouseDrag.x * t;
      float x = SPEED * mouseDrag.y * t;

      rigid.AddTorque(new Vector3(x, y, 0f), ForceMode.VelocityChange);
      // Removing the cap lets repeated torque keep raising the spin.
      rigid.maxAngularVelocity = Single.PositiveInfinity;
    }
    else
    {
      if (mouseDrag.magnitude > DRAG_DISTANCE)
        dragging = true;
    }
  }

  private void OnMouseUp()
  {
    Debug.Log("GameBall - OnMouseUp");

    // A release that ends a drag is not treated as a tap.
    if (dragging)
    {
      Debug.Log("GameBall - OnMouseUp - was dragging");
      dragging = false;
    
      return;
    }

    // Calc distance to ball
    Camera mainCamera = Camera.main;
    Vector3 from = transform.position;
    Vector3 toTarget = Button.transform.position - from;
    targetDistance = Math.Sqrt(toTarget.x * toTarget.x + toTarget.y * toTarget.y);

    RaycastHit[] hits = Physics.RaycastAll(mainCamera.ScreenPointToRay(Input.mousePosition), 100f);
    paused = true;

    rigid.velocity = new Vector3(0f, 0f, 0f);
    rigid.angularVelocity = new Vector3(0f, 0f, 0f);

    foreach (RaycastHit hit in hits)
    {
      if (hit.collider.gameObject.name == "Sphere")
      {
        Debug.Log("GameBall - HIT");
        TargetHit.Invoke();
        return;
      }
    }

    Debug.Log("GameBall - MISS");
    TargetMiss.Invoke();
  }

  public float GetTargetDistance()
  {
    // Example: target 1.5 and reference 3 give 0.5.
    return (float)(targetDistance / referenceDistance);
  }

  public void Update()
  {
    reportDelay -= Time.deltaTime;
    if (reportDelay < 0)
    {
      reportDelay = 0.5f;
      Debug.Log("UPDATE: " + transform.position + " " + transform.localPosition + " " + rigid.position);
    }
  }

  public void Reset()
  {
    Debug.Log("BEFORE: " + transform.position + " " + transform.localPosition + " " + rigid.position);

    // The ball is reset to a 90 degree turn about Z, both on the transform and on the rigidbody.
    Quaternion rotation = Quaternion.Euler(new Vector3(0f, 0f, 90f));

    transform.localPosition = new Vector3(0, 0, 0);
    transform.localRotation = rotation;

    rigid = GetComponent<Rigidbody>();
    rigid.velocity = new Vector3(0f, 0f, 0f);
    rigid.MovePosition(new Vector3(0.0f, 0.0f, 0.0f));
    rigid.MoveRotation(rotation);

    paused = false;
    reportDelay = 0;

    Debug.Log("AFTER: " + transform.position + " " + transform.localPosition + " " + rigid.position);
  }

  internal float GetAngularVelocity()
  {
    return rigid.angularVelocity.magnitude;
  }
}
