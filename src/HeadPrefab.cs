/*
 * A pooled, throwable head. Start records the mesh scale and adds a trigger sphere. Each collision
 * picks a backboard splat, a floor landing or a general impact sound. A floor landing parks the
 * head below the ground, hides and freezes it, then after one second resets its per-throw state
 * and returns it to the head pool. The board, ground, hoop, dead zone and goal animator references
 * are cleared on return, so they must be set again for each throw.
 */
using UnityEngine;
using System.Collections;

public class HeadPrefab : MonoBehaviour {
    public ParticleSystem particles;
    public ParticleSystem endParticles;
    public Transform headMesh;
    private bool firstImpact = true;
    public GameObject boardObject;
    public GameObject groundObject;
    public GameObject hoopObject;
    public DeadZoneScript deadZone;
    /// <summary>
    /// Scale captured at Start and restored on return, so any scale changes during a throw do not
    /// carry over.
    /// </summary>
    public Vector3 headMeshScale;

    public bool scored, logged, thrown;

    public bool human = false;
    public bool male = true;

    public Animator goalAnimator;
    public Shooter shooterScript;

    public AudioSource headAudioSource;
    public AudioEvent dropToFloorSound;
    public AudioEvent backBoardSplatSound;
    public AudioEvent generalImpactSound;
    public AudioEvent hoopSound;

    void Start () {
        headMeshScale = headMesh.localScale;
        SphereCollider sc = gameObject.AddComponent<SphereCollider>();
        sc.radius = 0.4f;
        sc.isTrigger = true;
    }
    public void StartParticles()
    {
        particles.Play();
    }
    void OnCollisionEnter(Collision col)
    {
        bool playSound = false;
        // Only the first backboard hit of a throw splats and shakes the camera.
        if (firstImpact && col.transform.gameObject == boardObject)
        {
            boardObject.GetComponent<BackBoardScript>().impactAt(transform);
            firstImpact = false;
            backBoardSplatSound.Play(headAudioSource);
            playSound = true;

           
            shooterScript.shakeScript.Shake(0.2f);

            //so things don't go too crazy bounce room provided of course, you can go too crazy
            if(!goalAnimator.GetCurrentAnimatorStateInfo(0).IsName("New State"))
            {
                Vector3 v = GetComponent<Rigidbody>().velocity;
                v.z *= 0.2f;
                GetComponent<Rigidbody>().velocity = v;
            }
        }
        if (col.transform.gameObject == groundObject)
        {
            // Logged with the dead zone at most once per throw.
            if (!logged)
            {
                deadZone.Log(this);
            }


            Vector3 p = transform.position;
            // Parked 3.45 below the ground object's y, with the mesh hidden and the body made
            // kinematic.
            p.y = groundObject.transform.position.y - 3.45f;
            transform.position = p;
            transform.rotation = Quaternion.identity;
            headMesh.gameObject.SetActive(false);
            GetComponent<Rigidbody>().Sleep();
            GetComponent<Rigidbody>().isKinematic = true;
            dropToFloorSound.Play(headAudioSource);
            playSound = true;
            EndParticles();
            StartCoroutine(ReturnHeadToPool());
        }
        
        // Impulses over 9 play a general impact; hoop hits over 3 play the hoop sound on the
        // shooter's secondary audio source.
        if (!playSound) //then it didn't hit the board for the first time, and it didn't hit the floor.
        {
            float impactMagnitude = col.impulse.magnitude;

            if (impactMagnitude > 9f)
                generalImpactSound.Play(headAudioSource);

            if (impactMagnitude > 3f && col.gameObject == hoopObject)
                hoopSound.Play(shooterScript.secondaryAudio);
        }
    }

    private IEnumerator ReturnHeadToPool()
    {
        // Scaled-time wait, so it stalls while the game is paused.
        yield return new WaitForSeconds(1f);
        headMesh.gameObject.SetActive(true);
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<ShotBall>().CancelActive();
        particles.Stop();
        firstImpact = true;
        headMesh.localScale = headMeshScale;
        thrown = false;
        scored = false;
        logged = false;
        goalAnimator = null; //to clear this out from the previous play cycle
        deadZone = null;
        groundObject = null;
        boardObject = null;
        hoopObject = null;
        ObjectPoolManager.ReturnToPool(gameObject, ObjectPoolManager.HEAD_POOL);
    }

    public void EndParticles()
    {
        endParticles.Play();
    }
}
