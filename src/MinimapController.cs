/*
 * Drives a minimap camera's zoom and keeps the FollowForCharacter on this object inside the
 * generated map. Each zoom change goes through UpdateMapBorder, which clamps the size, applies it
 * to the camera, saves it to FileBasedPrefs and recomputes follow borders from the map size. Start
 * sets Instance and finds the generator.
 */
using UnityEngine;

public class MinimapController : MonoBehaviour
{
	public float minFov = 8f;

	public float maxFov = 17f;

	private float currentFov = 11f;

	public FollowForCharacter _ffc;

	public bool fullscreen;

	public static MinimapController Instance;

	private GenerationManager GenM;

	private Camera cam;

	private void Start()
	{
		Instance = this;
		GenM = Object.FindObjectOfType<GenerationManager>();
		cam = GetComponentInChildren<Camera>();
		currentFov = FileBasedPrefs.GetFloat("currentFov", 10f);
		_ffc = GetComponent<FollowForCharacter>();
		UpdateMapBorder();
	}

	public void UpdateMapBorder(bool useClamp = true)
	{
		if (!cam)
			cam = GetComponentInChildren<Camera>();
		if (useClamp)
		{
			// Fullscreen widens the range: with the defaults, 8..17 becomes 11..23.
			currentFov = Mathf.Clamp(currentFov, minFov + (fullscreen ? 3 : 0), maxFov + (fullscreen ? 6 : 0));
		}
		cam.orthographicSize = currentFov;
		FileBasedPrefs.SetFloat("currentFov", currentFov);
		if (_ffc)
		{
			_ffc.useBorder = true;
			// With size 10 on a 50-wide map, x is clamped to 8..40.
			_ffc.minBorder.x = cam.orthographicSize - 2f;
			_ffc.minBorder.y = cam.orthographicSize - 2f;
			if (GenM && GenM.GEN)
			{
				_ffc.maxBorder.x = (float)GenM.GEN.sizeX - cam.orthographicSize;
				_ffc.maxBorder.y = (float)GenM.GEN.sizeY - cam.orthographicSize;
			}
		}
	}

	public void EnableFollow(bool b)
	{
		if (_ffc)
			_ffc.stop = !b;
	}

	public void ButtonZoomIn()
	{
		currentFov--;
		UpdateMapBorder();
	}

	public void ButtonZoomOut()
	{
		currentFov++;
		UpdateMapBorder();
	}

	public void SetFov(int i)
	{
		currentFov = i;
		UpdateMapBorder();
	}

	public void SetFov()
	{
		if (GenM && GenM.GEN)
		{
			currentFov = GenM.GEN.sizeX / 2;
			transform.root.position = new Vector3(GenM.GEN.sizeX / 2, GenM.GEN.sizeY / 2, -10f);
		}
		// Fitting the whole map skips the clamp, so the size can exceed the zoom range.
		UpdateMapBorder(false);
	}

	public float GetFOV()
	{
		return currentFov;
	}
}
