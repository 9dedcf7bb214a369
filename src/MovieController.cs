using UnityEngine;
using UnityEngine.Video;
using UnityEngine.SceneManagement;

public class MovieController : MonoBehaviour
{
    public VideoPlayer vp;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The frame reaching frameCount marks the end. Scene index 1 in the build is loaded then.
        if(vp.frame == (long)vp.frameCount)
        {
            SceneManager.LoadScene(1);
        }
    }
}
