/*
 * Applies native model updates to its GameObject while the application is playing. It sets the
 * rotation from normalized forward and up vectors and the position from x, y, z, and keeps the
 * object active only when v is 1.
 */
using UnityEngine;

namespace Fentatec{
	public class FentatecMoveableObject : FentatecAccessibility {
		/// <summary>
		/// Instantiates a MoveableObject <see cref="Fentatec.FentatecMoveableObject"/> with parameters.
		/// </summary>
		public void moveMoveableObject (int v, float x, float y, float z, float ya, float pa, float ra, float fx, float fy, float fz, float ux, float uy, float uz) {
			if (Application.isPlaying) {
				if (this != null) {
					Vector3 fv = new Vector3 (fx, fy, fz).normalized;
					Vector3 uv = new Vector3 (ux, uy, uz).normalized;
					transform.rotation = Quaternion.LookRotation (fv, uv);
					transform.position = new Vector3 (x,y,z);
					gameObject.SetActive (v == 1);
				}
			}
		}
	}
}
