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
        // Frames run from 0 to frameCount - 1, so the last one marks the end. Scene index 1 in the
        // build is loaded then.
        if(vp.frame == (long)vp.frameCount - 1)
        {
            SceneManager.LoadScene(1);
        }
    }
}
