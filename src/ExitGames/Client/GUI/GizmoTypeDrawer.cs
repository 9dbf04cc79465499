/*
 * Sets the gizmo color, then draws one shape at a point. Size is the full cube edge and twice the
 * sphere radius, so size 2 gives an edge of 2 or a radius of 1.
 */
namespace ExitGames.Client.GUI
{
	using UnityEngine;


	public class GizmoTypeDrawer
	{
		public static void Draw(Vector3 center, GizmoType type, Color color, float size)
		{
			Gizmos.color = color;
			switch (type)
			{
				case GizmoType.Cube:
					Gizmos.DrawCube(center, Vector3.one*size);
					break;

				case GizmoType.Sphere:
					Gizmos.DrawSphere(center, size*0.5f);
					break;

				case GizmoType.WireCube:
					Gizmos.DrawWireCube(center, Vector3.one*size);
					break;

				case GizmoType.WireSphere:
					Gizmos.DrawWireSphere(center, size*0.5f);
					break;
			}
		}

	}

}
