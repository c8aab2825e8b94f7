/*
 * Builds a road along a PathCreator path as a rolling set of mesh chunks, each spanning
 * chunkPathPoints path segments, and keeps extending it ahead of the player. Start builds up to
 * chunkCount chunks with CreateRoadMesh. After that, Update watches the player's distance, and
 * AdvanceRoad either calls AdvanceChunk or, near the end of the path, hands off to the RoadAsYouGo
 * component. AdvanceChunk reuses the oldest chunk once the list is full. The prime road broadcasts
 * chunk advances and path edits through two static delegates, and non-prime instances subscribe so
 * they advance and re-anchor in step with it. Every mesh builder shares the class-level verts,
 * uvs, normals and triangle arrays as scratch space and fills them before handing them to a chunk
 * mesh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PathCreation;
using PathCreation.Examples;

    /// <summary>
    /// pathCreator and the PathUpdated hook come from the PathSceneTool base.
    /// </summary>
    public class IncrementalRoadMesh : PathSceneTool {
		
		public const float ANGLE_AT_ERROR_1 = 10;
		/// <summary>
		/// Set from the prime road's roadWidth in Awake, like Lanes and LaneWidth, so other code
		/// can read the driven road's half-width without a reference to this component.
		/// </summary>
		public static float RoadWidth;
		
		#region Public Properties

		/// <summary>
		/// Each chunk holds chunkPathPoints + 1 rings of vertices, and its last point is shared
		/// with the next chunk; it must be positive because CreateRoadMesh takes i %
		/// chunkPathPoints.
		/// </summary>
		[Tooltip("The number of path segments per mesh. This should be a fraction of the total path vertices.")]
        public int chunkPathPoints = 20;
		/// <summary>
		/// Maximum number of live chunks; once this many exist, AdvanceChunk reuses the oldest
		/// chunk instead of creating a new one.
		/// </summary>
		public int chunkCount = 6;
		[Range(0, 1), Tooltip("How far player is along the current road before it attempts to advance it.")]
		public float advanceRoadRatio = 0.35f;
		[Tooltip("How much to offset the center of the road from the center of the path.")]
        public Vector3 roadOffset;
        [Tooltip("If true the mesh will be expanded to include the side walls.")]
        public bool includeSupportWall;
        public float supportWallAngle; // The angle of the side wall. Right side = angle, left side = -angle
		/// <summary>
		/// AdvanceRoad resets this cooldown only after a successful AdvanceChunk, not when it hands
		/// the road to IncrementRoad.
		/// </summary>
		[Tooltip("Shortest time allowed between segment advances.")]
        public float minimumAdvanceInterval = 2;

		[UnityEngine.Header("Road settings")]
		[Tooltip("Distance from center of road to the edge.")]
        public float roadWidth = 15.5f;
        public float barrierHeight = 3f;
        public float barrierAngle = 15f; // The angle the top of the barrier makes inwards. If it points outwards, this will be negative
        public float supportWallHeight = 15f;
		[Tooltip("True if this is the road the player drives on.")]
        public bool primeRoad = true;
		/// <summary>
		/// Has an effect only when the path space is xyz; then every ring is built level around
		/// path.up instead of around the path's per-point normal.
		/// </summary>
		public bool flattenSurface;
        public int laneCount = 4;
        public float laneWidth = 7.5f;
        /// <summary>
        /// Static copies overwritten in Awake by each prime road only, so they hold the values of
        /// whichever prime road woke last.
        /// </summary>
        public static int Lanes = 4;
        public static float LaneWidth = 7.5f;
        public int roadMeshLayer = 13;
		
		[Header("Material settings")]
        public Material roadMaterial;
        public Material barrierMaterial;
        public Material supportWallMaterial;
        public float textureTiling = 1f;

        /// <summary>
        /// Raised by the prime road with initialChunk true for each chunk CreateRoadMesh builds and
        /// false for each chunk AdvanceChunk builds; non-prime roads advance only on false.
        /// </summary>
        public delegate void OnChunkAdvanced(RoadMeshChunk advancedChunk, bool initialChunk = false);
        /// <summary>
        /// Carries the first and last path indexes of the prime road's newest chunk after a path
        /// edit, so non-prime roads can re-anchor their own newest chunk to the same start.
        /// </summary>
        public delegate void OnPrimeMeshUpdate(int updatedFirstIndex, int updatedLastIndex);

		#endregion

		#region Private Properties

		/// <summary>
		/// Path index of the newest chunk's last point; AdvanceChunk starts the next chunk there
		/// and then moves this on by chunkPathPoints.
		/// </summary>
		int currentIndex;
		/// <summary>
		/// Path vertex the player must pass before the road advances: the last chunk's end index
		/// minus (1 - advanceRoadRatio) of the span covered by Count * chunkPathPoints, clamped to
		/// 0..end. Example: 6 chunks of 20 points ending at index 120 with ratio 0.35 gives 120 -
		/// floor(6*20*0.65) = 120 - 78 = 42. With no chunks it returns 0.
		/// </summary>
		int AdvanceAtIndex {
            get {
				if (meshChunks.Count == 0) return 0;
				int ind = meshChunks[meshChunks.Count - 1].lastPathIndex - (Mathf.FloorToInt(meshChunks.Count * chunkPathPoints * (1f - advanceRoadRatio)));
				if (ind < 0) return 0;
				if (ind > meshChunks[meshChunks.Count - 1].lastPathIndex) return meshChunks[meshChunks.Count - 1].lastPathIndex;
				return ind;
            }
        }
		
		/// <summary>
		/// RoadAsYouGo on the same object; it supplies numWaypoints to Update and receives
		/// IncrementRoad from AdvanceRoad.
		/// </summary>
		RoadAsYouGo pathController;
        /// <summary>
        /// Live chunks in path order, oldest first; AdvanceChunk removes from the front and appends
        /// at the back.
        /// </summary>
        List<RoadMeshChunk> meshChunks = new List<RoadMeshChunk>();
        /// <summary>
        /// Cumulative path length at AdvanceAtIndex, compared with Player.DistanceOnPath in Update;
        /// recomputed whenever chunks or their indexes change.
        /// </summary>
        float incrementDistance;
        /// <summary>
        /// Static, so every instance shares these delegates: only prime roads invoke them and only
        /// non-prime roads subscribe.
        /// </summary>
        public static OnChunkAdvanced chunkAdvanced;
        public static OnPrimeMeshUpdate meshUpdated;
        protected override void OnEnable() {
            base.OnEnable();
            // Non-prime roads subscribe here and unsubscribe in OnDisable, so the static delegates
            // stop calling a road once it is disabled.
            if (!primeRoad) {
                meshUpdated += PrimeMeshUpdated;
                chunkAdvanced += NonPrimeChunkAdvance;
            }
            pathController = GetComponent<RoadAsYouGo>();
        }
        protected override void OnDisable() {
            base.OnDisable();
            if (!primeRoad) {
                meshUpdated -= PrimeMeshUpdated;
                chunkAdvanced -= NonPrimeChunkAdvance;
            }
        }

		/// <summary>
		/// Index offsets set in Awake. Adding one to a ring's start slot gives a vertex in that
		/// ring (below the ring size) or in the next ring (ring size and above), so each group of
		/// three spans one path segment. wallTriangleMap is set only with a support wall.
		/// </summary>
		int[] triangleMap, sidesTriangleMap, wallTriangleMap;
        /// <summary>
        /// Working arrays shared by CreateRoadMesh, AdvanceChunk and UpdateChunkIndexes; each
        /// method reassigns them before writing.
        /// </summary>
        Vector3[] verts;
        Vector2[] uvs;
        Vector3[] normals;
        /// <summary>
        /// Two triangles per ring, sized for chunkPathPoints + 1 rings.
        /// </summary>
        int numTris;
        int[] roadTriangles, sideOfRoadTriangles, wallTriangles;
        float barrierTopOffset, wallBottomOffset;

		#endregion
		
		/// <summary>
		/// The offsets and triangle maps are computed only here, so later changes to barrierAngle,
		/// supportWallAngle or includeSupportWall do not update them; Start depends on the maps
		/// chosen here.
		/// </summary>
		void Awake() {
			
            if (primeRoad) {
                Lanes = laneCount;
                LaneWidth = laneWidth;
                RoadWidth = roadWidth;
            }
            // Sideways shift of the barrier top, sin(barrierAngle in degrees) * barrierHeight; for
            // example 15 degrees and 3 units give about 0.78. The two sides apply it with opposite
            // signs along the side axis.
            barrierTopOffset = Mathf.Sin(Mathf.PI / 180 * barrierAngle) * barrierHeight;
            wallBottomOffset = Mathf.Sin(Mathf.PI / 180 * supportWallAngle) * supportWallHeight;

            // Ring size is 12 with a support wall and 8 without. Slots 0 and 1 are the road edges,
            // 2 and 3 the barrier tops, and 4 and 5 the wall bottoms when present. The remaining
            // slots repeat earlier ones, so a shared position can carry a second normal for
            // another submesh.
            if (includeSupportWall) {
                // The next ring starts 12 slots later, so 12 and 13 are the next ring's road
                // edges.
                triangleMap = new int[] { 0, 12, 1, 1, 12, 13 };
                sidesTriangleMap = new int[] { 6, 2, 14, 6, 14, 18, 9, 7, 19, 9, 19, 21 };
                wallTriangleMap = new int[] { 8, 10, 22, 8, 22, 20, 3, 15, 5, 5, 15, 17 };
            } else {
                // The next ring starts 8 slots later, so 8 and 9 are the next ring's road edges.
                triangleMap = new int[] { 0, 8, 1, 1, 8, 9 };
                sidesTriangleMap = new int[] { 4, 6, 14, 12, 4, 14, 5, 13, 7, 13, 15, 7 };
            }
        }

        /// <summary>
        /// Sizes one chunk's working arrays for chunkPathPoints + 1 rings; for example 20 points
        /// without walls gives 21 * 8 = 168 vertices and 2 * 21 * 3 = 126 road triangle indices.
        /// </summary>
        void Start() {
            // Meshes are built only in play mode.
            if (Application.IsPlaying(gameObject))
            {
                verts = new Vector3[(chunkPathPoints + 1) * (includeSupportWall ? 12 : 8)];
                uvs = new Vector2[verts.Length];
                normals = new Vector3[verts.Length];
                numTris = 2 * (chunkPathPoints + 1);
                roadTriangles = new int[numTris * 3];
                sideOfRoadTriangles = new int[numTris * 2 * 3];
                wallTriangles = new int[numTris * 2 * 3];
                // Removes any child objects already on this object before the chunks are built.
                foreach (Transform child in transform)
                {
                    Destroy(child.gameObject);
                }
                if (pathCreator != null)
                {
                    CreateRoadMesh();
                    // Must follow CreateRoadMesh, because AdvanceAtIndex reads the chunks it
                    // built.
                    incrementDistance = pathCreator.path.cumulativeLengthAtEachVertex[AdvanceAtIndex];
                    nextAdvanceAt = Time.time + minimumAdvanceInterval;
                }
            }
        }

        float segmentLength;
        float nextAdvanceAt;
        void Update() {
            // Only the prime road polls the player; non-prime roads advance through chunkAdvanced
            // instead.
            if (Application.IsPlaying(gameObject) && primeRoad) {
                // Average length per RoadAsYouGo waypoint along the player's path, recomputed
                // every frame.
                segmentLength = Player.PlayerPathCreator.path.length / pathController.numWaypoints;
                // All three must hold: the cooldown has passed, the player is past
                // incrementDistance, and the player is more than two waypoint lengths along. For
                // example, a 1000-unit path with 10 waypoints requires more than 200 units.
                if (Time.time >= nextAdvanceAt && Player.DistanceOnPath >= incrementDistance && Player.DistanceOnPath > segmentLength * 2) {
                    AdvanceRoad();
                }
            }
        }

        /// <summary>
        /// Re-anchors only the newest chunk: its first index is found again from its stored first
        /// position and its final ring is rebuilt. Non-prime roads are then told the new range
        /// before currentIndex and incrementDistance are recomputed from it.
        /// </summary>
        protected override void PathUpdated() {
            if (primeRoad) {
                UpdateChunkIndexes(meshChunks.Count - 1, true);
                meshUpdated?.Invoke(meshChunks[meshChunks.Count - 1].firstPathIndex, meshChunks[meshChunks.Count - 1].lastPathIndex); // When points are moved, the mesh needs to be updated before the path is updated
                currentIndex = meshChunks[meshChunks.Count - 1].lastPathIndex;
                incrementDistance = pathCreator.path.cumulativeLengthAtEachVertex[AdvanceAtIndex];
            }
        }

        /// <summary>
        /// Non-prime handler: starts its own newest chunk at the prime road's first index instead
        /// of searching by position, so both roads' newest chunks begin on the same path index.
        /// </summary>
        protected void PrimeMeshUpdated(int firstIndex, int lastIndex) {
            UpdateChunkIndexes(meshChunks.Count - 1, true, firstIndex);
            currentIndex = meshChunks[meshChunks.Count - 1].lastPathIndex;
            incrementDistance = pathCreator.path.cumulativeLengthAtEachVertex[AdvanceAtIndex];
        }

        /// <summary>
        /// Walks the path from index 0, writing one ring per point and closing a chunk at each
        /// multiple of chunkPathPoints. The boundary point is written twice, as the closing ring of
        /// the finished chunk and as the first ring of the next. It stops once chunkCount chunks
        /// exist or fewer than chunkPathPoints points remain. Example: 50 points with 20 per chunk
        /// yields chunks 0-20 and 20-40 and leaves currentIndex at 40.
        /// </summary>
        public void CreateRoadMesh() {
            meshChunks.Clear();
            // True unless the path is in xyz space with flattenSurface set. When true, rings use
            // the path's own normal as the side axis and up is forward × normal. Otherwise up is
            // path.up and the side axis is up × forward, which keeps the cross-section level.
            bool pointSpace = pathCreator.path.space != PathSpace.xyz || !flattenSurface;

            RoadMeshChunk chunk = null;
            int meshchunkStartIndex = 0;
            int startRoadIndex = 0;
            int breakAtIndex = chunkPathPoints;

            for (int i = 0; i < pathCreator.path.NumPoints; i++) {
                currentIndex = i;
                Vector3 forward = pathCreator.path.GetTangent(i);
                Vector3 up = pointSpace ? Vector3.Cross(forward, pathCreator.path.GetNormal(i)) : pathCreator.path.up;
                Vector3 normal = pointSpace ? pathCreator.path.GetNormal(i) : Vector3.Cross(up, forward);
                // roadOffset.x shifts along path.up × forward, .y along path.up and .z along the
                // tangent, whatever pointSpace is.
                Vector3 center = pathCreator.path.GetPoint(i) + roadOffset.x * Vector3.Cross(pathCreator.path.up, forward) + roadOffset.y * pathCreator.path.up + roadOffset.z *forward;
                // The road edges sit roadWidth either side of the centre along the side axis;
                // Mathf.Abs keeps a negative width from swapping them.
                Vector3 v0 = center - normal * Mathf.Abs(roadWidth);
                Vector3 v5 = center + normal * Mathf.Abs(roadWidth);

                // Chunk boundary: close the previous chunk, if there is one, with this point's
                // ring, then start a new chunk whose first ring is this same point.
                if (i % chunkPathPoints == 0) {
                    if (i > 0) {
                        // meshchunkStartIndex is now chunkPathPoints rings in, which is the last
                        // ring slot of the finished chunk.
                        verts[meshchunkStartIndex] = v0;
                        verts[meshchunkStartIndex + 1] = v5;
                        verts[meshchunkStartIndex + 2] = v0 + up * barrierHeight - normal * barrierTopOffset;
                        verts[meshchunkStartIndex + 3] = v5 + up * barrierHeight + normal * barrierTopOffset;
                        if (includeSupportWall) {
                            verts[meshchunkStartIndex + 4] = verts[meshchunkStartIndex + 2] - up * supportWallHeight - normal * wallBottomOffset;
                            verts[meshchunkStartIndex + 5] = verts[meshchunkStartIndex + 3] - up * supportWallHeight + normal * wallBottomOffset;
                            verts[meshchunkStartIndex + 6] = verts[meshchunkStartIndex];
                            verts[meshchunkStartIndex + 7] = verts[meshchunkStartIndex + 1];
                            verts[meshchunkStartIndex + 8] = verts[meshchunkStartIndex + 2];
                            verts[meshchunkStartIndex + 9] = verts[meshchunkStartIndex + 3];
                            verts[meshchunkStartIndex + 10] = verts[meshchunkStartIndex + 4];
                            verts[meshchunkStartIndex + 11] = verts[meshchunkStartIndex + 5];
                        } else {
                            verts[meshchunkStartIndex + 4] = verts[meshchunkStartIndex];
                            verts[meshchunkStartIndex + 5] = verts[meshchunkStartIndex + 1];
                            verts[meshchunkStartIndex + 6] = verts[meshchunkStartIndex + 2];
                            verts[meshchunkStartIndex + 7] = verts[meshchunkStartIndex + 3];
                        }

                        // u runs from 0 to 1 across the road and v is the path time at this point,
                        // so the texture continues along the whole path instead of restarting in
                        // each chunk.
                        uvs[meshchunkStartIndex] = new Vector2(0f, pathCreator.path.times[i]);
                        uvs[meshchunkStartIndex + 1] = new Vector2(1f, pathCreator.path.times[i]);
                        if (includeSupportWall) {
                            uvs[meshchunkStartIndex + 2] = new Vector2(1f, pathCreator.path.times[i]);
                            uvs[meshchunkStartIndex + 3] = new Vector2(0f, pathCreator.path.times[i]);
                            uvs[meshchunkStartIndex + 5] = new Vector2(1f, pathCreator.path.times[i]);
                            uvs[meshchunkStartIndex + 6] = new Vector2(0f, pathCreator.path.times[i]);
                            uvs[meshchunkStartIndex + 8] = new Vector2(0f, pathCreator.path.times[i]);
                            uvs[meshchunkStartIndex + 10] = new Vector2(1f, pathCreator.path.times[i]);
                            uvs[meshchunkStartIndex + 7] = new Vector2(0f, pathCreator.path.times[i]);
                            uvs[meshchunkStartIndex + 9] = new Vector2(1f, pathCreator.path.times[i]);
                        } else {
                            uvs[meshchunkStartIndex + 4] = new Vector2(0f, pathCreator.path.times[i]);
                            uvs[meshchunkStartIndex + 6] = new Vector2(1f, pathCreator.path.times[i]);
                            uvs[meshchunkStartIndex + 5] = new Vector2(0f, pathCreator.path.times[i]);
                            uvs[meshchunkStartIndex + 7] = new Vector2(1f, pathCreator.path.times[i]);
                        }

                        // Road edges face up and barrier-top slots face down; the repeated slots
                        // get -normal on the left-hand (v0) side and +normal on the right-hand
                        // (v5) side for the barrier and wall submeshes.
                        normals[meshchunkStartIndex] = up;
                        normals[meshchunkStartIndex + 1] = up;
                        normals[meshchunkStartIndex + 2] = -up;
                        normals[meshchunkStartIndex + 3] = -up;
                        if (includeSupportWall) {
                            normals[meshchunkStartIndex + 4] = -normal;
                            normals[meshchunkStartIndex + 6] = -normal;
                            normals[meshchunkStartIndex + 8] = -normal;
                            normals[meshchunkStartIndex + 10] = -normal;
                            normals[meshchunkStartIndex + 5] = normal;
                            normals[meshchunkStartIndex + 7] = normal;
                            normals[meshchunkStartIndex + 9] = normal;
                            normals[meshchunkStartIndex + 11] = normal;
                        } else {
                            normals[meshchunkStartIndex + 4] = -normal;
                            normals[meshchunkStartIndex + 5] = normal;
                            normals[meshchunkStartIndex + 6] = -normal;
                            normals[meshchunkStartIndex + 7] = normal;
                        }
                        // Submesh 0 is the road, 1 the barrier sides and 2 the support wall,
                        // matching the triangle arrays filled for each ring.
                        chunk.mesh.Clear();
                        chunk.mesh.vertices = verts;
                        chunk.mesh.uv = uvs;
                        chunk.mesh.normals = normals;
                        chunk.mesh.subMeshCount = includeSupportWall ? 3 : 2;
                        chunk.mesh.SetTriangles(roadTriangles, 0);
                        chunk.mesh.SetTriangles(sideOfRoadTriangles, 1);
                        if (includeSupportWall) chunk.mesh.SetTriangles(wallTriangles, 2);

                        chunk.lastPathIndex = i;
                        chunk.lastPathPosition = center;
                        meshChunks.Add(chunk);
                        // The collider is refreshed only after the mesh data is complete, so it
                        // matches the finished chunk.
                        chunk.UpdateCollider();

                        // initialChunk true tells non-prime roads not to advance for these, since
                        // each road builds its own initial chunks.
                        if (primeRoad) chunkAdvanced?.Invoke(chunk, true);
                        // Stop once chunkCount chunks exist; the points beyond are meshed later by
                        // AdvanceChunk.
                        if (meshChunks.Count >= chunkCount) break;
                    }
                    // A chunk is not started if chunkPathPoints more points are not available;
                    // those trailing points stay unmeshed here.
                    if (pathCreator.path.NumPoints - i < chunkPathPoints) break;

                    startRoadIndex = 0;
                    meshchunkStartIndex = 0;
                    breakAtIndex = i + chunkPathPoints;
                    // Fresh, zeroed arrays, so triangle slots this chunk never writes stay zero
                    // instead of holding the previous chunk's values.
                    verts = new Vector3[(chunkPathPoints + 1) * (includeSupportWall ? 12 : 8)];
                    uvs = new Vector2[verts.Length];
                    normals = new Vector3[verts.Length];
                    roadTriangles = new int[numTris * 3];
                    sideOfRoadTriangles = new int[numTris * 2 * 3];
                    wallTriangles = new int[numTris * 2 * 3];

                    chunk = new RoadMeshChunk(gameObject, meshChunks.Count, roadMeshLayer);
                    if (includeSupportWall) {
                        chunk.AssignMaterials(roadMaterial, barrierMaterial, supportWallMaterial, textureTiling);
                    } else {
                        chunk.AssignMaterials(roadMaterial, barrierMaterial, textureTiling);
                    }

                    chunk.firstPathIndex = i;
                    chunk.firstPathPosition = center;
                    MakeChunkHitable(chunk);
                }
                // Ring for point i in the current slot; a boundary point reaches here after its
                // closing copy was written into the previous chunk.
                verts[meshchunkStartIndex] = v0;
                verts[meshchunkStartIndex + 1] = v5;
                verts[meshchunkStartIndex + 2] = v0 + up * barrierHeight - normal * barrierTopOffset;
                verts[meshchunkStartIndex + 3] = v5 + up * barrierHeight + normal * barrierTopOffset;
                if (includeSupportWall) {
                    verts[meshchunkStartIndex + 4] = verts[meshchunkStartIndex + 2] - up * supportWallHeight - normal * wallBottomOffset;
                    verts[meshchunkStartIndex + 5] = verts[meshchunkStartIndex + 3] - up * supportWallHeight + normal * wallBottomOffset;
                }
                if (includeSupportWall) {
                    verts[meshchunkStartIndex + 6] = verts[meshchunkStartIndex];
                    verts[meshchunkStartIndex + 7] = verts[meshchunkStartIndex + 1];
                    verts[meshchunkStartIndex + 8] = verts[meshchunkStartIndex + 2];
                    verts[meshchunkStartIndex + 9] = verts[meshchunkStartIndex + 3];
                    verts[meshchunkStartIndex + 10] = verts[meshchunkStartIndex + 4];
                    verts[meshchunkStartIndex + 11] = verts[meshchunkStartIndex + 5];
                } else {
                    verts[meshchunkStartIndex + 4] = verts[meshchunkStartIndex];
                    verts[meshchunkStartIndex + 5] = verts[meshchunkStartIndex + 1];
                    verts[meshchunkStartIndex + 6] = verts[meshchunkStartIndex + 2];
                    verts[meshchunkStartIndex + 7] = verts[meshchunkStartIndex + 3];
                }

                uvs[meshchunkStartIndex] = new Vector2(0f, pathCreator.path.times[i]);
                uvs[meshchunkStartIndex + 1] = new Vector2(1f, pathCreator.path.times[i]);
                if (includeSupportWall) {
                    uvs[meshchunkStartIndex + 2] = new Vector2(1f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 3] = new Vector2(0f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 5] = new Vector2(1f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 6] = new Vector2(0f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 8] = new Vector2(0f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 10] = new Vector2(1f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 7] = new Vector2(0f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 9] = new Vector2(1f, pathCreator.path.times[i]);
                } else {
                    uvs[meshchunkStartIndex + 4] = new Vector2(0f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 6] = new Vector2(1f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 5] = new Vector2(0f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 7] = new Vector2(1f, pathCreator.path.times[i]);
                }
				
                normals[meshchunkStartIndex] = up;
                normals[meshchunkStartIndex + 1] = up;
                normals[meshchunkStartIndex + 2] = -up;
                normals[meshchunkStartIndex + 3] = -up;
                if (includeSupportWall) {
                    normals[meshchunkStartIndex + 4] = -normal;
                    normals[meshchunkStartIndex + 6] = -normal;
                    normals[meshchunkStartIndex + 8] = -normal;
                    normals[meshchunkStartIndex + 10] = -normal;
                    normals[meshchunkStartIndex + 5] = normal;
                    normals[meshchunkStartIndex + 7] = normal;
                    normals[meshchunkStartIndex + 9] = normal;
                    normals[meshchunkStartIndex + 11] = normal;
                } else {
                    normals[meshchunkStartIndex + 4] = -normal;
                    normals[meshchunkStartIndex + 5] = normal;
                    normals[meshchunkStartIndex + 6] = -normal;
                    normals[meshchunkStartIndex + 7] = normal;
                }

                // The modulo only guards the range. For every ring that writes triangles, offset
                // plus map value stays below verts.Length; for example, 20 points without walls
                // puts the last such ring at 152 and its highest index at 152 + 15 = 167 of 168.
                if (i < breakAtIndex) {
                    for (int v = 0; v < triangleMap.Length; v++) {
                        roadTriangles[startRoadIndex + v] = (meshchunkStartIndex + triangleMap[v]) % verts.Length;
                    }
                    for (int v = 0; v < sidesTriangleMap.Length; v++) {
                        // The side and wall maps hold 12 entries per ring against 6 for the road,
                        // hence startRoadIndex * 2.
                        sideOfRoadTriangles[startRoadIndex * 2 + v] = (meshchunkStartIndex + sidesTriangleMap[v]) % verts.Length;
                    }
                    if (includeSupportWall) {
                        for (int v = 0; v < wallTriangleMap.Length; v++) {
                            wallTriangles[startRoadIndex * 2 + v] = (meshchunkStartIndex + wallTriangleMap[v]) % verts.Length;
                        }
                    }
                }

                meshchunkStartIndex += includeSupportWall ? 12 : 8;
                startRoadIndex += 6;
            }
        }

        /// <summary>
        /// endIndex is the last path vertex before the final Bézier segment starts; for example, 10
        /// segments gives time 0.9. If another chunk would reach it, IncrementRoad is called
        /// instead and the cooldown is left unchanged, so Update repeats the check on the next
        /// frame.
        /// </summary>
        void AdvanceRoad() {
            if (!primeRoad) return;

            float ratioAtEnd = (float)(pathCreator.bezierPath.NumSegments - 1) / pathCreator.bezierPath.NumSegments;
            int endIndex = pathCreator.path.GetPreviousIndexAtTime(ratioAtEnd, EndOfPathInstruction.Stop);
            if (currentIndex + chunkPathPoints >= endIndex) {
                pathController.IncrementRoad();
                return;
            }
            AdvanceChunk();
            nextAdvanceAt = Time.time + minimumAdvanceInterval;
        }

        /// <summary>
        /// Subscribed only by non-prime roads, so this road advances once for each non-initial
        /// chunk the prime road adds.
        /// </summary>
        void NonPrimeChunkAdvance(RoadMeshChunk primeChunk, bool initialPlace) {
            if (!initialPlace && !primeRoad) AdvanceChunk();
        }

        /// <summary>
        /// Builds the next chunk from currentIndex to currentIndex + chunkPathPoints inclusive, so
        /// it starts on the previous chunk's last point. It returns without change if there are no
        /// chunks or that end point is at or past NumPoints. When chunkCount chunks exist, the
        /// oldest chunk's vertex, uv and normal arrays are read back and overwritten; the ring
        /// layout is identical, so its triangles stay valid and are not rebuilt.
        /// </summary>
        public void AdvanceChunk() {
            if (meshChunks.Count == 0 || currentIndex + chunkPathPoints >= pathCreator.path.NumPoints) { 
                return;
            }

            RoadMeshChunk chunk = null;
            bool createNewMesh = false;
            if (meshChunks.Count == chunkCount) {
                chunk = meshChunks[0];
                meshChunks.RemoveAt(0);
                verts = chunk.mesh.vertices;
                uvs = chunk.mesh.uv;
                normals = chunk.mesh.normals;
            } else {
                createNewMesh = true;
                verts = new Vector3[(chunkPathPoints + 1) * (includeSupportWall ? 12 : 8)];
                uvs = new Vector2[verts.Length];
                normals = new Vector3[verts.Length];
                roadTriangles = new int[numTris * 3];
                sideOfRoadTriangles = new int[numTris * 2 * 3];
                wallTriangles = new int[numTris * 2 * 3];
                chunk = new RoadMeshChunk(gameObject, meshChunks.Count, roadMeshLayer);
                if (includeSupportWall) {
                    chunk.AssignMaterials(roadMaterial, barrierMaterial, supportWallMaterial, textureTiling);
                } else {
                    chunk.AssignMaterials(roadMaterial, barrierMaterial, textureTiling);
                }
                MakeChunkHitable(chunk);
            }

            // Same frame choice as in CreateRoadMesh: the path's own normal, or a level frame
            // around path.up.
            bool pointSpace = pathCreator.path.space != PathSpace.xyz || !flattenSurface;

            int meshchunkStartIndex = 0;
            int startRoadIndex = 0;
            for (int i = currentIndex; i <= currentIndex + chunkPathPoints; i++) {

                Vector3 pointNormal = pathCreator.path.GetNormal(i);
                Vector3 forward = pathCreator.path.GetTangent(i);
                Vector3 up = pointSpace ? Vector3.Cross(forward, pointNormal) : pathCreator.path.up;
				Vector3 normal = pointSpace ? pointNormal : Vector3.Cross(up, forward);
                Vector3 center = pathCreator.path.GetPoint(i) + roadOffset.x * Vector3.Cross(pathCreator.path.up, forward) + roadOffset.y * pathCreator.path.up + roadOffset.z *forward;

				// Records the chunk's endpoints; UpdateChunkIndexes later finds firstPathIndex
				// again from firstPathPosition.
				if (i == currentIndex) {
                    chunk.firstPathIndex = i;
                    chunk.firstPathPosition = center;
                } else if (i == currentIndex + chunkPathPoints) {
                    chunk.lastPathIndex = i;
                    chunk.lastPathPosition = center;
                }

                Vector3 v0 = center - normal * Mathf.Abs(roadWidth);
                Vector3 v5 = center + normal * Mathf.Abs(roadWidth);

                verts[meshchunkStartIndex] = v0;
                verts[meshchunkStartIndex + 1] = v5;
                verts[meshchunkStartIndex + 2] = v0 + up * barrierHeight - normal * barrierTopOffset;
                verts[meshchunkStartIndex + 3] = v5 + up * barrierHeight + normal * barrierTopOffset;
                if (includeSupportWall) {
                    verts[meshchunkStartIndex + 4] = verts[meshchunkStartIndex + 2] - up * supportWallHeight - normal * wallBottomOffset;
                    verts[meshchunkStartIndex + 5] = verts[meshchunkStartIndex + 3] - up * supportWallHeight + normal * wallBottomOffset;
                }
                if (includeSupportWall) {
                    verts[meshchunkStartIndex + 6] = verts[meshchunkStartIndex];
                    verts[meshchunkStartIndex + 7] = verts[meshchunkStartIndex + 1];
                    verts[meshchunkStartIndex + 8] = verts[meshchunkStartIndex + 2];
                    verts[meshchunkStartIndex + 9] = verts[meshchunkStartIndex + 3];
                    verts[meshchunkStartIndex + 10] = verts[meshchunkStartIndex + 4];
                    verts[meshchunkStartIndex + 11] = verts[meshchunkStartIndex + 5];
                } else {
                    verts[meshchunkStartIndex + 4] = verts[meshchunkStartIndex];
                    verts[meshchunkStartIndex + 5] = verts[meshchunkStartIndex + 1];
                    verts[meshchunkStartIndex + 6] = verts[meshchunkStartIndex + 2];
                    verts[meshchunkStartIndex + 7] = verts[meshchunkStartIndex + 3];
                }

                uvs[meshchunkStartIndex] = new Vector2(0f, pathCreator.path.times[i]);
                uvs[meshchunkStartIndex + 1] = new Vector2(1f, pathCreator.path.times[i]);
                if (includeSupportWall) {
                    uvs[meshchunkStartIndex + 2] = new Vector2(1f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 3] = new Vector2(0f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 5] = new Vector2(1f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 6] = new Vector2(0f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 8] = new Vector2(0f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 10] = new Vector2(1f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 7] = new Vector2(0f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 9] = new Vector2(1f, pathCreator.path.times[i]);
                } else {
                    uvs[meshchunkStartIndex + 4] = new Vector2(0f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 6] = new Vector2(1f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 5] = new Vector2(0f, pathCreator.path.times[i]);
                    uvs[meshchunkStartIndex + 7] = new Vector2(1f, pathCreator.path.times[i]);
                }

                normals[meshchunkStartIndex] = up;
                normals[meshchunkStartIndex + 1] = up;
                normals[meshchunkStartIndex + 2] = -up;
                normals[meshchunkStartIndex + 3] = -up;
                if (includeSupportWall) {
                    normals[meshchunkStartIndex + 4] = -normal;
                    normals[meshchunkStartIndex + 6] = -normal;
                    normals[meshchunkStartIndex + 8] = -normal;
                    normals[meshchunkStartIndex + 10] = -normal;
                    normals[meshchunkStartIndex + 5] = normal;
                    normals[meshchunkStartIndex + 7] = normal;
                    normals[meshchunkStartIndex + 9] = normal;
                    normals[meshchunkStartIndex + 11] = normal;
                } else {
                    normals[meshchunkStartIndex + 4] = -normal;
                    normals[meshchunkStartIndex + 5] = normal;
                    normals[meshchunkStartIndex + 6] = -normal;
                    normals[meshchunkStartIndex + 7] = normal;
                }

                // Triangles are filled only for new chunks and only for the first chunkPathPoints
                // rings; the last ring just closes the final segment.
                if (createNewMesh && i < currentIndex + chunkPathPoints) {
                    for (int v = 0; v < triangleMap.Length; v++) {
                        roadTriangles[startRoadIndex + v] = (meshchunkStartIndex + triangleMap[v]) % verts.Length;
                    }
                    for (int v = 0; v < sidesTriangleMap.Length; v++) {
                        sideOfRoadTriangles[startRoadIndex * 2 + v] = (meshchunkStartIndex + sidesTriangleMap[v]) % verts.Length;
                    }
                    if (includeSupportWall) {
                        for (int v = 0; v < wallTriangleMap.Length; v++) {
                            wallTriangles[startRoadIndex * 2 + v] = (meshchunkStartIndex + wallTriangleMap[v]) % verts.Length;
                        }
                    }
                }

                meshchunkStartIndex += includeSupportWall ? 12 : 8;
                startRoadIndex += 6;
            }

            if (createNewMesh) {
                chunk.mesh.Clear();
                chunk.mesh.vertices = verts;
                chunk.mesh.uv = uvs;
                chunk.mesh.normals = normals;
                chunk.mesh.subMeshCount = includeSupportWall ? 3 : 2;
                chunk.mesh.SetTriangles(roadTriangles, 0);
                chunk.mesh.SetTriangles(sideOfRoadTriangles, 1);
                if (includeSupportWall) chunk.mesh.SetTriangles(wallTriangles, 2);
            } else {
                chunk.mesh.vertices = verts;
                chunk.mesh.uv = uvs;
                chunk.mesh.normals = normals;
            }

            chunk.mesh.RecalculateBounds();
            // currentIndex moves to this chunk's last point, where the next AdvanceChunk begins.
            currentIndex += chunkPathPoints;
            // Appended after any RemoveAt(0), so the list stays ordered along the path.
            meshChunks.Add(chunk);
            chunk.UpdateCollider();
            // The end index has moved, so the player's advance threshold moves with it.
            incrementDistance = pathCreator.path.cumulativeLengthAtEachVertex[AdvanceAtIndex];
			if (primeRoad) chunkAdvanced?.Invoke(chunk, false);
        }

        /// <summary>
        /// Re-anchors one chunk using firstIndex if given, otherwise the path index closest to its
        /// stored first position, then sets lastPathIndex to that plus chunkPathPoints. With
        /// adjustMesh it rebuilds only the final ring (the last 8 or 12 vertices) at the new last
        /// index and leaves the other rings and all uvs unchanged.
        /// </summary>
        void UpdateChunkIndexes(int chunkIndex, bool adjustMesh = false, int firstIndex = -1) {
            if (chunkIndex < meshChunks.Count) {
                // Points have moved, get the new path index
                int startingIndex = firstIndex;
                if (firstIndex < 0) startingIndex = pathCreator.path.GetClosestIndexOnPath(meshChunks[chunkIndex].firstPathPosition);
                bool pointSpace = pathCreator.path.space != PathSpace.xyz || !flattenSurface;

                // Update the first index and position
                Vector3 forward = pathCreator.path.GetTangent(startingIndex);
                Vector3 up = pointSpace ? Vector3.Cross(forward, pathCreator.path.GetNormal(startingIndex)) : pathCreator.path.up;
                Vector3 normal = pointSpace ? pathCreator.path.GetNormal(startingIndex) : Vector3.Cross(up, forward);
                Vector3 center = pathCreator.path.GetPoint(startingIndex) + roadOffset.x * Vector3.Cross(pathCreator.path.up, forward) + roadOffset.y * pathCreator.path.up + roadOffset.z *forward;
                meshChunks[chunkIndex].firstPathIndex = startingIndex;
                meshChunks[chunkIndex].firstPathPosition = center;

                // From here on, startingIndex holds the chunk's last index.
                startingIndex = meshChunks[chunkIndex].firstPathIndex + chunkPathPoints;
                meshChunks[chunkIndex].lastPathIndex = startingIndex;

                if (adjustMesh) {
                    // Loads the chunk's current arrays into the shared working fields, so
                    // everything except the final ring keeps its existing values.
                    verts = meshChunks[chunkIndex].mesh.vertices;
                    normals = meshChunks[chunkIndex].mesh.normals;

                    // Get the last vert index
                    int meshchunkStartIndex = verts.Length - (includeSupportWall ? 12 : 8);
                    // Calculate the last vertex information
                    forward = pathCreator.path.GetTangent(startingIndex);
                    up = pointSpace ? Vector3.Cross(forward, pathCreator.path.GetNormal(startingIndex)) : pathCreator.path.up;
                    normal = pointSpace ? pathCreator.path.GetNormal(startingIndex) : Vector3.Cross(up, forward);
                    center = pathCreator.path.GetPoint(startingIndex) + roadOffset.x * Vector3.Cross(pathCreator.path.up, forward) + roadOffset.y * pathCreator.path.up + roadOffset.z *forward;
                    meshChunks[chunkIndex].lastPathPosition = center;

                    Vector3 v0 = center - normal * Mathf.Abs(roadWidth);
                    Vector3 v5 = center + normal * Mathf.Abs(roadWidth);
                    // Update the last vertex information
                    verts[meshchunkStartIndex] = v0;
                    verts[meshchunkStartIndex + 1] = v5;
                    verts[meshchunkStartIndex + 2] = v0 + up * barrierHeight - normal * barrierTopOffset;
                    verts[meshchunkStartIndex + 3] = v5 + up * barrierHeight + normal * barrierTopOffset;
                    if (includeSupportWall) {
                        verts[meshchunkStartIndex + 4] = verts[meshchunkStartIndex + 2] - up * supportWallHeight - normal * wallBottomOffset;
                        verts[meshchunkStartIndex + 5] = verts[meshchunkStartIndex + 3] - up * supportWallHeight + normal * wallBottomOffset;
                    }
                    if (includeSupportWall) {
                        verts[meshchunkStartIndex + 6] = verts[meshchunkStartIndex];
                        verts[meshchunkStartIndex + 7] = verts[meshchunkStartIndex + 1];
                        verts[meshchunkStartIndex + 8] = verts[meshchunkStartIndex + 2];
                        verts[meshchunkStartIndex + 9] = verts[meshchunkStartIndex + 3];
                        verts[meshchunkStartIndex + 10] = verts[meshchunkStartIndex + 4];
                        verts[meshchunkStartIndex + 11] = verts[meshchunkStartIndex + 5];
                    } else {
                        verts[meshchunkStartIndex + 4] = verts[meshchunkStartIndex];
                        verts[meshchunkStartIndex + 5] = verts[meshchunkStartIndex + 1];
                        verts[meshchunkStartIndex + 6] = verts[meshchunkStartIndex + 2];
                        verts[meshchunkStartIndex + 7] = verts[meshchunkStartIndex + 3];
                    }

                    normals[meshchunkStartIndex] = up;
                    normals[meshchunkStartIndex + 1] = up;
                    normals[meshchunkStartIndex + 2] = -up;
                    normals[meshchunkStartIndex + 3] = -up;
                    if (includeSupportWall) {
                        normals[meshchunkStartIndex + 4] = -normal;
                        normals[meshchunkStartIndex + 6] = -normal;
                        normals[meshchunkStartIndex + 8] = -normal;
                        normals[meshchunkStartIndex + 10] = -normal;
                        normals[meshchunkStartIndex + 5] = normal;
                        normals[meshchunkStartIndex + 7] = normal;
                        normals[meshchunkStartIndex + 9] = normal;
                        normals[meshchunkStartIndex + 11] = normal;
                    } else {
                        normals[meshchunkStartIndex + 4] = -normal;
                        normals[meshchunkStartIndex + 5] = normal;
                        normals[meshchunkStartIndex + 6] = -normal;
                        normals[meshchunkStartIndex + 7] = normal;
                    }

                    // The edited arrays are written back, then bounds and collider are refreshed
                    // to match the moved final ring.
                    meshChunks[chunkIndex].mesh.vertices = verts;
                    meshChunks[chunkIndex].mesh.normals = normals;
                    meshChunks[chunkIndex].mesh.RecalculateBounds();
                    meshChunks[chunkIndex].UpdateCollider();
                }
            }
        }

        /// <summary>
        /// Copies this object's Hitable and HitParticleDisplay onto the chunk's mesh object via
        /// ComponentUtil.CopyComponent. The whole step is skipped if that object already has a
        /// Hitable, so the particle display is never copied on its own.
        /// </summary>
        void MakeChunkHitable(RoadMeshChunk chunk) {
            if (!chunk.meshObject.GetComponent<Hitable>()) {
                Hitable hitable =  GetComponent<Hitable>();
                HitParticleDisplay particles = GetComponent<HitParticleDisplay>();
                ComponentUtil.CopyComponent(hitable, chunk.meshObject);
                ComponentUtil.CopyComponent(particles, chunk.meshObject);
            }
        }

    }
