/*
 * Small helpers: a linear membership test over a Transform array, the sum of a vector's three
 * components, and a viewport test of whether a point lies in front of a camera and inside its
 * view.
 */
using UnityEngine;

namespace ProGrids {
	public static class PGExtensions
	{
	    public static bool Contains(this Transform[] t_arr, Transform t)
	    {
	        for (int i = 0; i < t_arr.Length; i++)
	        {
	            if (t_arr[i] == t)
	                return true;
	        }
	        return false;
	    }

	    public static float Sum(this Vector3 v)
	    {
	        return v[0] + v[1] + v[2];
	    }

	    public static bool InFrustum(this Camera cam, Vector3 point)
	    {
	        Vector3 p = cam.WorldToViewportPoint(point);
	        return p.x >= 0f && p.x <= 1f &&
	            p.y >= 0f && p.y <= 1f &&
	            p.z >= 0f;
	    }
	}
}
