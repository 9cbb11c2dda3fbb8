/*
 * Plays alternating left and right footsteps through FootstepModule about every half second, all
 * at the world origin because no transform is passed.
 */
using UnityEngine;

public class AudioTestScript : MonoBehaviour
{
    public AudioClip clip;
    public AudioClip clip2;
    public AudioClip music;
    public AudioClip secondMusic;
    public AudioClip secondMat;
    public AudioClip secondMat2;

    public AudioClip secondMat12;
    public AudioClip secondMat22;
    public AudioClip secondMat23;
    public AudioClip secondMat24;
    public AudioClip secondMat25;
    public AudioClip secondMat26;

    bool started;
    bool isLeft;
    float elapsedTime;
    float elapsedMusicTime;

    private void Update()
    {
        elapsedTime += Time.deltaTime;
        elapsedMusicTime += Time.deltaTime;

        // Space toggles the material used in the later phase: Grass when on, Rock when off.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            started = !started;
        }

        // Each step resets elapsedTime to zero, so steps fall roughly 0.5 s apart at any frame
        // rate.
        if (elapsedTime > 0.5f)
        {
            // elapsedMusicTime is never reset, so the Tank-on-Rock phase covers only the first 5
            // seconds, after which Melee steps play for the rest of the run.
            if (elapsedMusicTime < 5.0f)
            {
                if (isLeft)
                {
                    isLeft = !isLeft;
                    elapsedTime = 0.0f;
                    FootstepModule.Instance.PlayLeftFootStep("Tank", "Rock", null);
                }
                else
                {
                    isLeft = !isLeft;
                    elapsedTime = 0.0f;
                    FootstepModule.Instance.PlayRightFootStep("Tank", "Rock", null);
                }
            }
            else
            {
                if (isLeft)
                {
                    var material = started ? "Grass" : "Rock";
                    isLeft = !isLeft;
                    elapsedTime = 0.0f;
                    FootstepModule.Instance.PlayFootStep("Melee", material, ActiveFoot.LEFT, null);
                }
                else
                {
                    var material = started ? "Grass" : "Rock";
                    isLeft = !isLeft;
                    elapsedTime = 0.0f;

                    FootstepModule.Instance.PlayRightFootStep("Melee", material, null);
                    FootstepModule.Instance.PlayFootStep("Melee", material, ActiveFoot.RIGHT, null);
                }
            }
        }
    }
}
