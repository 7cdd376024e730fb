/*
 * While a touch or the left mouse button is held, each frame raycasts on the MUI layer and sends
 * Click to this object whenever it is under the pointer, so it repeats every frame.
 */
using UnityEngine;

public class MUI_Continous : MonoBehaviour
{
	private void Update()
	{
		if (Input.touchCount > 0)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				if (CastRay(Input.GetTouch(i).position))
				{
					break;
				}
			}
		}
		else if (Input.GetMouseButton(0))
		{
			CastRay(Input.mousePosition);
		}
	}

	private bool CastRay(Vector2 pos)
	{
		Camera camera = MUI_Input.GetCamera();
		if (!camera)
		{
			return true;
		}
		RaycastHit hitInfo;
		if (Physics.Raycast(camera.ScreenPointToRay(pos), out hitInfo, 100f, MUI_Input.GetMUIlayerMask()) && hitInfo.collider.gameObject == base.gameObject)
		{
			base.gameObject.SendMessage("Click");
			// Skips zoom detection for the next two MUI_Input updates.
			MUI_Input.blockZoom = 2;
			return true;
		}
		return false;
	}
}
