using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using DG.Tweening;

namespace SyvoNo.Triglav
{
    //--------------------------------------------------------------------------------------------------------------
	public class GameServiceManager
    {
    }
}
