/*
 * Controls the wheel's pointer, which is held by a HingeJoint2D whose motor and limits are
 * switched together. A looping rotation tween built in Awake makes the pointer look as if it keeps
 * tapping a peg when a spin gives no reward.
 */
using UnityEngine;
using DG.Tweening;

public class WheelPointer : MonoBehaviour
{
    public bool motorEnabled;
    private Sequence fakeHitSequence;
    private GameObject fakeHitSequenceDelayedCall;      // GameObject with DelayedCall component

    void Awake()
    {
        motorEnabled = true;

        // pointer fake hit animation
        fakeHitSequence = DOTween.Sequence();
        // The pointer swings between 290 and 315 degrees forever in yoyo fashion; the tween is
        // paused until StartFakeHitAnimation needs it.
        fakeHitSequence.Append(transform.DOLocalRotate(new Vector3(0f, 0f, 290f), 0.1f).SetEase(Ease.Linear));
        fakeHitSequence.Append(transform.DOLocalRotate(new Vector3(0f, 0f, 315f), 0.08f).SetEase(Ease.Linear));
        fakeHitSequence.SetLoops(-1, LoopType.Yoyo);
        fakeHitSequence.Pause();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
    }

    public void StartFakeHitAnimation()        // show animation when no reward
    {
        // Moves the pointer to 315 degrees first; the loop restarts after the same 0.1s, so it
        // begins from that pose.
        transform.DOLocalRotate(new Vector3(0f, 0f, 315f), 0.1f);       // set value to show pointer above the peg

        fakeHitSequenceDelayedCall = Utils.DelayedCall(transform, 0.1f, () => {
            fakeHitSequence.Restart(true);
        });
    }

    public void StopFakeHitAnimation()
    {
        if (fakeHitSequenceDelayedCall != null)
        {
            DestroyImmediate(fakeHitSequenceDelayedCall);
        }

        if (fakeHitSequence != null)
        {
            // Pausing leaves the pointer at whatever angle it has reached; nothing resets the
            // rotation.
            fakeHitSequence.Pause();
        }
    }

    public void DisableMotor()
    {
        // With both the motor and the limits off, the joint lets the pointer swing freely;
        // motorEnabled records the state for other code to read.
        GetComponent<HingeJoint2D>().useMotor = false;
        GetComponent<HingeJoint2D>().useLimits = false;
        motorEnabled = false;
    }

    public void EnableMotor()
    {
        GetComponent<HingeJoint2D>().useMotor = true;
        GetComponent<HingeJoint2D>().useLimits = true;
        motorEnabled = true;
    }
}
