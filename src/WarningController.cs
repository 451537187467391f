/*
 * Shows two warning screens in turn and then loads the opening scene. Each screen stays up for
 * LimitTime seconds or until OnPointerDown. ChangeType shows only the warnings entry whose index
 * equals the state's value and resets the timer on each change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WarningController : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> warnings;

    private enum WarningType : int
    {
        First,
        Second,
        End
    }

    /// <summary>
    /// Seconds each warning stays up before advancing. With no taps, First changes to Second at 5 s
    /// and End follows 5 s later.
    /// </summary>
    private readonly float LimitTime = 5f;

    private float timer;
    private bool fade;
    private WarningType type;

    private void Awake()
    {
        ChangeType(WarningType.First);
    }

    void Start()
    {
        fade = false;
        // Awake has already shown the first warning and zeroed the timer; this repeats the reset.
        timer = 0f;
    }

    void Update()
    {
        if(fade)
        {
            return;
        }

        CheckTimer();
    }

    private void CheckTimer()
    {
        // In End the scene is already loading, so the timer stops.
        if (type == WarningType.End) { return; }

        timer += Time.deltaTime;
        if(timer >= LimitTime)
        {
            if (type == WarningType.First)
            {
                ChangeType(WarningType.Second);
            }
            else
            {
                // fade keeps Update from checking the timer again after the timed move to End.
                fade = true;
                ChangeType(WarningType.End);
            }
        }
    }

    public void OnPointerDown()
    {
        // A tap skips ahead one step; taps in End do nothing.
        if (type == WarningType.Second)
        {
            ChangeType(WarningType.End);
        }
        else if( type == WarningType.First)
        {
            ChangeType(WarningType.Second);
        }
    }

    private void ChangeType(WarningType type)
    {
        this.type = type;

        if(this.type == WarningType.End)
        {
            // End has no entry of its own: the opening scene loads and the warnings are left as
            // they were.
            SceneManager.LoadScene(Scenes.Opening);
            return;
        }

        // Indices follow the enum values, so warnings[0] is First and warnings[1] is Second. Any
        // further entries are always hidden.
        for( int i=0; i<warnings.Count;i++)
        {
            if( i == (int)type)
            {
                warnings[i].SetActive(true);
            }
            else
            {
                warnings[i].SetActive(false);
            }
        }
        timer = 0f;
    }
}
