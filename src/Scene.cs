using UnityEngine;

public class Scene : MonoBehaviour
{
   void Start()
    {
        // This forces the singleton lookup and caches it at scene start, so later calls skip the
        // search.
        GameAudio.GetGameAudio() ;
    }

    // Update is called once per frame
    void Update()
    {
    
    }
}
