using UnityEngine;

public class BattleAnimationController : MonoBehaviour {

    public SceneFadeInOut sceneFade;
    public GameObject battleAnimation;

    private Animator animator;

    // Use this for initialization
    void Start () {
        animator = battleAnimation.GetComponent<Animator>();
    }
	
	// Update is called once per frame
	void Update () {
        // Waits until the base layer has played about 3.2 loops (normalizedTime counts loops)
        // before leaving for the Game scene; this check runs every frame, so EndScene may be
        // called repeatedly.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 3.20f)
        {
            sceneFade.EndScene("Game", Sound.GAME);
        }
    }
}
