/*
 * Caps mobile at 30 fps without vsync, and lets desktop follow vsync with no explicit frame-rate
 * target.
 */
using UnityEngine;

using TelnoFen.Infrastructure;

public class ClientSettings : Singleton
{
    public ClientSettings()
	{ 
    }
	
	
	
	public override void Init()
	{
        Application.targetFrameRate = CompileConstants.MOBILE ? 30 : 0;
        QualitySettings.vSyncCount = CompileConstants.MOBILE ? 0 : 1;
	}
	
}
