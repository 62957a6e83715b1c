/*
 * A grid block that takes hits and breaks, or, when its hitCount is -1, is never broken and only
 * sparkles. Each hit lowers hitCount. At one hit left it picks a cracked sprite and stores the
 * choice in brokenCup, and at zero it explodes after a delay. Explode uses brokenCup to choose
 * between a pooled generic explosion and a broken-cup prefab with a matching animation. StartFall
 * turns the block into a free, bouncing physics body. In Rounded mode the block hooks CustomUpdate
 * into GamePlay's UpdateState so that it keeps its random tilt.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using EZ_Pooling;

public class Block : MeshObject
{

    public GameObject explosionPrefab;
    public GameObject sparklePrefab;
    public BlockType type;
    public int hitCount;
    public CircleCollider2D circleCollider;
    public SpriteRenderer spriteRenderer;
    public Rigidbody2D rigibody;
    public new ParticleSystem particles;

    /// <summary>
    /// -1 means no cracked look has been chosen yet. The values 0 to 2 index Creator.block_sprites
    /// in Hit and pick the broken-cup animation in Explode.
    /// </summary>
    public int brokenCup = -1;

    void Start()
    {
        // The random tilt is kept in lockPos so that CustomUpdate can apply it again later. For
        // example, a value of 12.5 leaves the block at 12.5 degrees on Z.
        lockPos = Random.Range(-30f, 30f);
        transform.Rotate(0f, 0f, lockPos);
    }

    void CustomUpdate()
    {
        // This sets the world rotation, so any rotation the block's parents carry is cancelled and
        // the block keeps its own tilt.
        transform.rotation = Quaternion.Euler(0f, 0f, lockPos);
    }

    void OnEnable()
    {
        // The same mode check is used in OnDisable, so the handler is removed exactly when it was
        // added, as long as the mode has not changed in between.
        if (LevelData.mode == ModeGame.Rounded)
            GamePlay.Instance.UpdateState += CustomUpdate;
    }

    void OnDisable()
    {
        if (LevelData.mode == ModeGame.Rounded)
            GamePlay.Instance.UpdateState -= CustomUpdate;
    }

    #region Main methods

    /// <summary>
    /// The particles are sped up five times and removed after 1 second, so they fade out fast
    /// instead of falling with the block.
    /// </summary>
    public override void StartFall()
    {
        particles.Stop();
        var main = particles.main;
        main.simulationSpeed = 5f;
        Destroy (particles, 1f);
        
        this.enabled = false;
        transform.parent = Creator.Instance.NewBalls.transform;
        transform.localPosition += Vector3.forward * 10f;
        gameObject.layer = LayerMask.NameToLayer(Strings.FallingBall);
        transform.DOKill();
        iTween.Stop (gameObject);
        // A Rigidbody2D is added only when none is assigned. Random.Range on ints excludes the
        // upper bound, so the sideways push is one of -2, -1, 0 or 1.
        if (rigibody == null) {
            rigibody = gameObject.AddComponent<Rigidbody2D> ();
            rigibody.velocity = new Vector2 (Random.Range (-2, 2), 0);
        }
        rigibody.isKinematic = false;
        rigibody.gravityScale = 1;
        rigibody.interpolation = RigidbodyInterpolation2D.Interpolate;
        circleCollider.enabled = true;
        // A new material is made on each call, with bounciness 0.7 and friction 0.2. Turning the
        // trigger off lets the block collide and bounce while it falls.
        PhysicsMaterial2D physicsMaterial = new PhysicsMaterial2D ();
        physicsMaterial.bounciness = 0.7f;
        physicsMaterial.friction = 0.2f;
        circleCollider.sharedMaterial = physicsMaterial;
        circleCollider.isTrigger = false;
    }

    public override void Explode()
    {
        // The guard makes repeated calls, for example from a delayed explosion and a fall, do
        // nothing after the first one.
        if (isExploded)
            return;

        isExploded = true;

        // -1 means the block broke before any cracked sprite was chosen, for example with a
        // hitCount of 1, so the generic explosion is used.
        if (brokenCup == -1)
        {
            GetComponent<Animation>().Play(Strings.block_explode); // which transition to play        
            GameObject explosion = EZ_PoolManager.Spawn(Creator.Instance.explosion_prefab.transform, gameObject.transform.position, Quaternion.identity).gameObject;
            SkeletonAnimation ballAnimation = explosion.GetComponent<SkeletonAnimation>();
            // The name is cleared first so that setting it again counts as a change, and a reused
            // pooled instance plays the animation again.
            ballAnimation.AnimationName = string.Empty;
            ballAnimation.AnimationName = Strings.animation;
            if (transform.parent == Creator.Instance.NewBalls.transform) {
                explosion.transform.parent = Creator.Instance.Other.transform;
            } else {
                explosion.transform.parent = Creator.Instance.Explosions.transform;
            }
            explosion.transform.Rotate(0f, 0f, Random.Range(0f, 360f));
            explosion.transform.localScale = new Vector3(2.5f, 2.5f, 1f);
            // A falling block has a rigidbody, and its velocity is copied so that the explosion
            // keeps moving with the fall.
            if (rigibody != null)            
            {
                if (explosion.GetComponent<Rigidbody2D>() == null)
                {
                    explosion.AddComponent<Rigidbody2D>();
                }
                Rigidbody2D rigibody2D = explosion.GetComponent<Rigidbody2D>();
                rigibody2D.velocity = rigibody.velocity;
            }
        }
        else
        {
            SoundBase.PlayOneShot(SoundBase.Instance.cupBreak);
            spriteRenderer.enabled = false;
            GameObject explosion = Instantiate(explosionPrefab, gameObject.transform.position, Quaternion.identity);
            if (transform.parent == Creator.Instance.NewBalls.transform) {
                explosion.transform.parent = Creator.Instance.NewBalls.transform;
            } else {
                explosion.transform.parent = Creator.Instance.Balls.transform;
            }
            explosion.transform.localScale = new Vector3(1f, 0.92f, 1f);
            explosion.transform.rotation = transform.rotation;
            if (rigibody != null)
            {
                if (explosion.GetComponent<Rigidbody2D>() == null)
                {
                    explosion.AddComponent<Rigidbody2D>();
                }
                Rigidbody2D rigibody2D = explosion.GetComponent<Rigidbody2D>();
                rigibody2D.velocity = rigibody.velocity;
            }
            // The order runs backwards: brokenCup 0 plays salek3 and 2 plays salek1. Any other
            // value leaves the prefab's own animation.
            switch (brokenCup)
            {
                case 0:
                    explosion.GetComponent<SkeletonAnimation>().AnimationName = Strings.salek3;
                    break;
                case 1:
                    explosion.GetComponent<SkeletonAnimation>().AnimationName = Strings.salek2;
                    break;
                case 2:
                    explosion.GetComponent<SkeletonAnimation>().AnimationName = Strings.salek1;
                    break;
                default:
                    break;
            }
        }
        gameObject.layer = LayerMask.NameToLayer(Strings.ExplodedBall);
        transform.DOKill();
        iTween.Stop (gameObject);

        if (particles != null) {
            particles.Stop();
            var main = particles.main;
            main.simulationSpeed = 5f;
            Destroy (particles, 1f);
        }
        // The 1-second delay lets the hit animation and explosion start before the block is
        // removed.
        Destroy (gameObject, 1f);
    }

    public void Hit()
    {
        // A block that is no longer in a grid cell ignores hits.
        if (mesh == null) return;
        if (hitCount != -1)
        {
            GetComponent<Animation>().Play(Strings.block_hit); // which transition to play
            hitCount--;
            // Example: a hitCount of 3 goes to 2, and then to 1, which picks the cracked sprite.
            // The third hit reaches 0 and the block explodes with the broken-cup effect.
            if (hitCount == 1)
            {
                brokenCup = Random.Range(0, 3);
                spriteRenderer.sprite = Creator.Instance.block_sprites[brokenCup];
            }
            if (hitCount == 0)
            {
                ExplodeDelayed(false);
            }
        }
        else
        {
            Sparkle();
        }
    }

    public void DoubleHit()
    {
        if (mesh == null) return;
        if (hitCount != -1)
        {
            GetComponent<Animation>().Play(Strings.block_hit); // which transition to play
            hitCount--;
            // The block always explodes here after a single decrement. Starting from 2, it reaches
            // 1 and gets a random brokenCup without a sprite swap. Starting from 3, it reaches 2,
            // and brokenCup stays -1 unless it was set earlier.
            if (hitCount == 1)
            {
                brokenCup = Random.Range(0, 3);
            }
            ExplodeDelayed(false);
        }
        else
        {
            Sparkle();
        }
    }

    public void Sparkle()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.cupIron, 0.6f);
        GetComponent<Animation>().Play(Strings.block_hit); // which transition to play       
        // The sparkle is pooled and parented to the block, so it follows the block's position and
        // tilt.
        GameObject sparkle = EZ_PoolManager.Spawn(sparklePrefab.transform, gameObject.transform.position, Quaternion.identity).gameObject;
        sparkle.transform.parent = transform;
        sparkle.transform.localScale = Vector3.one;
    }
    
    #endregion
}
