/*
 * Emits floating reaction emojis from a fixed pool of 20 ParticleEmoji instances created in Awake
 * under root. ShowFeedback fills the list of sprites to draw from and activates the object. While
 * that list is non-empty, Update hands a random sprite and two random vectors to one idle particle
 * about every 0.1 seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenAnimation : MonoBehaviour
{
    public ParticleEmoji prefab;
    public Transform root;
    public Sprite angry;
    public Sprite like;
    public Sprite love;
    public Sprite haha;
    public Sprite wow;
    public Sprite sad;
    private bool test = false;

    public ParticleEmoji[] particles;

    List<Sprite> emojis;
    void Awake()
    {
        particles = new ParticleEmoji[20];
        for(int i=0; i < particles.Length; i += 1)
        {
            particles[i] = Instantiate(prefab);
            particles[i].transform.SetParent(root, false);
            particles[i].gameObject.SetActive(false);
        }
        emojis = new List<Sprite>();
        // Deactivating here means Update does not run until ShowFeedback finds at least one
        // selected reaction.
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
    }

    public void ShowFeedback(bool isAngry, bool isLike, bool isLove, bool isHaha, bool isWow, bool isSad)
    {
        // The list is rebuilt on each call, so an all-false call empties it and stops spawning,
        // though the object stays active.
        emojis.Clear();
        if (isAngry)
        {
            emojis.Add(angry);
        }
        if (isLike)
        {
            emojis.Add(like);
        }
        if (isLove)
        {
            emojis.Add(love);
        }
        if (isHaha)
        {
            emojis.Add(haha);
        }
        if (isWow)
        {
            emojis.Add(wow);
        }
        if (isSad)
        {
            emojis.Add(sad);
        }
        if(emojis.Count > 0)
        {
            gameObject.SetActive(true);
        }
    }

    float t;
    // Update is called once per frame
    void Update()
    {
        if(emojis.Count > 0)
        {
            t += Time.deltaTime;
            if(t > 0.1f)
            {
                t = 0;
                // Only the first inactive particle is used per tick; if all 20 are active, that
                // tick spawns nothing.
                for (int i = 0; i < particles.Length; i += 1)
                {
                    if(!particles[i].gameObject.activeSelf)
                    {
                        // Each emoji starts from a vector with x 900 and a random y, plus a second
                        // vector with a random x and y of 100.
                        particles[i].UpdateEmoji(emojis[Random.Range(0, emojis.Count)], new Vector2(900, Random.Range(-300, -600)), new Vector2(Random.Range(-800, -300), 100));
                        break;
                    }
                }
            }
        }
        // The E key toggles a fixed set of four sprites for testing, and only while the object is
        // active, since Update runs only then.
        if (Input.GetKeyUp(KeyCode.E))
        {
            test = !test;
            if (test)
            {
                emojis.Clear();
                emojis.Add(like);
                emojis.Add(love);
                emojis.Add(haha);
                emojis.Add(wow);
            }
            else
            {
                emojis.Clear();
            }
        }
    }
}
