// Stand-in for the native DXMeshCombine library that UniLOD's MeshSimplify calls: SimplifyMesh,
// with the same signature, hands the work on to libmeshoptimizer (Debian's libmeshoptimizer-dev).
#include <meshoptimizer.h>
#include <cstdlib>
#include <cstring>
#include <vector>

static float* Compact(const float* in, int width, const std::vector<unsigned int>& kept)
{
	float* out = static_cast<float*>(std::malloc(sizeof(float) * width * (kept.empty() ? 1 : kept.size())));
	for (size_t i = 0; i < kept.size(); i++)
	{
		std::memcpy(out + i * width, in + kept[i] * width, sizeof(float) * width);
	}
	return out;
}

/// Simplifies the triangles to about WantedTriangleCount, then keeps only the vertices still used,
/// with their normals, tangents and UVs. Arrays come back malloc'd (the caller frees them): Vector3 as 3 floats, Vector2 as
/// 2 floats, triangles as int indices. The binormals are not needed by the simplifier.
extern "C" int SimplifyMesh(const float* InVertices, const float* InNormals, const float* InTangents, const float* InBinormals, int InNumVertices,
	const int* InTriangles, int InNumTriangles, const float* InUVCoordinates,
	int WantedTriangleCount,
	float** OutVertices, float** OutNormals, float** OutTangents, int* OutNumVertices,
	int** OutTriangles, int* OutNumTriangles, float** OutUVCoordinates)
{
	if (InNumVertices <= 0 || InNumTriangles <= 0 || WantedTriangleCount < 0)
	{
		return 0;
	}
	size_t indexCount = static_cast<size_t>(InNumTriangles) * 3;
	size_t target = static_cast<size_t>(WantedTriangleCount) * 3;
	std::vector<unsigned int> indices(InTriangles, InTriangles + indexCount);
	std::vector<unsigned int> result(indexCount);
	size_t count = indexCount;
	if (target < indexCount)
	{
		count = meshopt_simplify(result.data(), indices.data(), indexCount, InVertices, InNumVertices, sizeof(float) * 3, target, 1.0f, 0, nullptr);
		if (count > target)
		{
			count = meshopt_simplifySloppy(result.data(), indices.data(), indexCount, InVertices, InNumVertices, sizeof(float) * 3, target, 1.0f, nullptr);
		}
	}
	else
	{
		result = indices;
	}
	std::vector<int> remap(InNumVertices, -1);
	std::vector<unsigned int> kept;
	int* triangles = static_cast<int*>(std::malloc(sizeof(int) * (count ? count : 1)));
	for (size_t i = 0; i < count; i++)
	{
		unsigned int v = result[i];
		if (remap[v] < 0)
		{
			remap[v] = static_cast<int>(kept.size());
			kept.push_back(v);
		}
		triangles[i] = remap[v];
	}
	*OutVertices = Compact(InVertices, 3, kept);
	*OutNormals = Compact(InNormals, 3, kept);
	*OutTangents = Compact(InTangents, 3, kept);
	*OutUVCoordinates = Compact(InUVCoordinates, 2, kept);
	*OutTriangles = triangles;
	*OutNumVertices = static_cast<int>(kept.size());
	*OutNumTriangles = static_cast<int>(count / 3);
	return 1;
}
