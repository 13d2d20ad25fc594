/*
 * Temporary: stands for src/CameraBase.cs, CameraFollow.cs, CameraClosest.cs and
 * EnvironmentOcclusionSystem.cs, which join the build with the race's cameras and section occlusion
 * (issue 8). Until then the cameras stay where the race puts them, every section stays shown and no
 * dynamic object is moved into a section. Delete this file when those files compile.
 */
using UnityEngine;

public abstract class CameraBase : MonoBehaviour
{
	public bool IsActive { get; set; }
}

public class CameraFollow : CameraBase
{
	public void InitializeCamera(eCameraMode camMode, bool isReplay = false, bool forceUpdate = true)
	{
	}

	public void setPlayerRef(carController newRef)
	{
	}

	public void ForceUpdate()
	{
	}
}

public class CameraClosest : CameraBase
{
}

public class EnvironmentSection
{
	public GameObject section;
}

public class EnvironmentOcclusionSystem : MonoBehaviour
{
	public void Initialize()
	{
	}

	public EnvironmentSection GetSection(int sectionIdx)
	{
		return null;
	}

	public int GetSectionUnder(GameObject refObject)
	{
		return -1;
	}

	public void SetAllSectionsActive()
	{
	}

	public void SetSectionVisible(int nSectionIndex, bool force)
	{
	}
}

public class AnimateCrowd : MonoBehaviour
{
}

public class maskMapController : MonoBehaviour
{
}
