/*
 * Three move callbacks: before moving, at a float3 position, and on leaving.
 */
using Unity.Mathematics;

public interface IMovable
{
	void OnWillMove();
	void OnMove(float3 position);
	void OnLeave();
}
