using UnityEngine;
namespace SyvoNo.Triglav
{
    /// <summary>
    /// Empty MonoBehaviour base; its constructor does nothing, so setup has to happen elsewhere.
    /// </summary>
    public class CharacterControllerBase : MonoBehaviour
    {
        public CharacterControllerBase()
        {
        }//.ctor
    }//class
}//namespace
