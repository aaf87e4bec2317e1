/*
 * Runs a staged finite-element analysis of a slab resting on columns and pylons, then turns the
 * results into rebar layouts, contour meshes and exported drawings. MoveNext is a hand-written
 * coroutine. Each numbered state does one stage, stores its results in fields, yields a
 * WaitForSeconds and sets the next state, so Unity can redraw the progress slider between stages.
 * Stage 1 builds the model from scene meshes, 2 adds supports and loads, 3 solves, and 4 and 5
 * read stresses into per-triangle lists. Stages 6–12 draw contour meshes, 13–15 build and merge
 * rebar layers, and 16–17 finish up. Owner supplies the input controls, scene references and
 * helper methods used along the way.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BriefFiniteElementNet;
using BriefFiniteElementNet.Elements;
using BriefFiniteElementNet.Sections;
using BriefFiniteElementNet.Materials;
using TMPro;

public partial class RebarCageBuilder : MonoBehaviour
{
	private sealed partial class FemModelRunner : IEnumerator<object>, System.Collections.IEnumerator, System.IDisposable
	{
		/// <summary>
		/// Next stage to run on the coming MoveNext call. Each stage sets it to -1 before doing its
		/// work, so a runner that finished or threw falls to the default branch and reports no more
		/// items.
		/// </summary>
		private int state;
		/// <summary>
		/// The yield instruction Unity waits on before calling MoveNext again; every running stage
		/// sets a WaitForSeconds here.
		/// </summary>
		private object currentValue;
		/// <summary>
		/// Must be assigned before the second MoveNext call, because stage 0 is the only stage that
		/// does not read it.
		/// </summary>
		public RebarCageBuilder Owner;
		// Slab box centre height and thickness.
		private float meshSize;
		private float elementSize;
		// Floor count, total load and weighted load factor.
		private float minX;
		private float maxX;
		private float minZ;
		// Rebar strength and safety factor.
		private float centerX;
		private float centerZ;
		// Cover and crack-check bar diameter, in metres.
		private float sizeX;
		private float sizeZ;
		// Thickness less twice the cover, and the stability factor.
		private float top;
		private float bottom;
		/// <summary>
		/// Height at which the contour meshes of stages 6–12 are placed: the displacement diagram's
		/// height plus 0.01.
		/// </summary>
		private float maxStress;
		/// <summary>
		/// Built in stage 1, loaded in stage 2, solved in stage 3 and read by stages 4 and 5.
		/// Triangles are added before bars, so indices 0 to sampleCount-1 are the slab triangles.
		/// </summary>
		private Model model;
		/// <summary>
		/// Support positions collected in stage 1, one per column or pylon bottom, in Unity axes
		/// with y up. Stage 2 fixes nodes at these points and stage 4 reads reactions at them.
		/// </summary>
		private List<UnityEngine.Vector3> nodePositions;
		private List<int> elementIndices;
		/// <summary>
		/// The first node's displacement scaled by 1000, with its Z component divided by minZ.
		/// Filled only in stage 4, one entry per processed triangle, and drawn in stage 6.
		/// </summary>
		private List<float> nodeLoads;
		/// <summary>
		/// Global S11 and S22 stresses at the two faces. Each pass over the triangles appends to
		/// all four lists; the first and second half of the triangles store the faces in swapped
		/// order.
		/// </summary>
		private List<float> nodeDisplacementsX;
		private List<float> nodeDisplacementsY;
		private List<float> nodeDisplacementsZ;
		private List<float> stressValues;
		/// <summary>
		/// Moments from S11 (vonMisesStresses) and S22 (strainsX), appended in both stage 4 and
		/// stage 5 and drawn in stages 7 and 8.
		/// </summary>
		private List<float> vonMisesStresses;
		private List<float> strainsX;
		/// <summary>
		/// strainsY and strainsZ hold rebar values from the X and Y moments. They are nonzero only
		/// where the moment is negative and 0 otherwise. Stage 5 uses their maxima to set its clamp
		/// limit.
		/// </summary>
		private List<float> strainsY;
		private List<float> strainsZ;
		/// <summary>
		/// colorValues and scaleValues hold the counterpart values for non-negative X and Y
		/// moments. They are filled only in stage 5 and clamped by its limit.
		/// </summary>
		private List<float> colorValues;
		private List<float> scaleValues;
		/// <summary>
		/// Triangles in the order their values were appended; passed alongside every value list to
		/// the mesh and field builders.
		/// </summary>
		private List<TriangleElement> triangleElements;
		/// <summary>
		/// Number of slab triangles: the model's element count less the bar count kept in
		/// elementIndices.
		/// </summary>
		private int sampleCount;
		/// <summary>
		/// Order is fixed in stage 6. Stage 13 reads indices 0 and 5 to 10, so inserting a list
		/// shifts what gets built and exported.
		/// </summary>
		private List<List<float>> contourLevels;
		/// <summary>
		/// Parent objects for the four rebar layers; built in stage 13, merged in stage 14 and
		/// destroyed in stage 15.
		/// </summary>
		private GameObject fieldObject;
		private GameObject legendObject;
		private GameObject axisObject;
		private GameObject labelObject;

		/// <summary>
		/// Only records the starting state; the caller must still set Owner.
		/// </summary>
		[System.Diagnostics.DebuggerHidden]
		public FemModelRunner(int state)
		{
			this.state = state;
		}

		/// <summary>
		/// Holds no resources, so disposal does nothing.
		/// </summary>
		[System.Diagnostics.DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		object IEnumerator<object>.Current
		{
			get { return currentValue; }
		}

		/// <summary>
		/// The stages change scene objects and cannot be replayed, so a restart is refused.
		/// </summary>
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}

		object IEnumerator.Current
		{
			get { return currentValue; }
		}

		/// <summary>
		/// Runs the stage for the current state and returns true while more stages remain. It
		/// returns false after stage 17 or for any other state value.
		/// </summary>
		bool System.Collections.IEnumerator.MoveNext()
		{
			int currentState = this.state;
			RebarCageBuilder @this = this.Owner;
			switch (currentState)
			{
			// The first call only waits one second before model building starts.
			case 0:
				this.state = -1;
				this.currentValue = new WaitForSeconds(1f);
				this.state = 1;
				return true;
			case 1:
			{
				this.state = -1;
				// ElementScale is the chosen dropdown option divided by 1000, so an option of 500
				// gives 0.5. Stage 2 squares it when scaling the nodal load.
				@this.ElementScale = float.Parse(@this.FEMsize.options[@this.FEMsize.value].text.Trim()) / 1000f;
				this.meshSize = @this.BoundBox.transform.position.y;
				this.elementSize = @this.BoundBox.transform.localScale.y;
				// slabTop is the upper face of the bound box: a centre of 3.1 and a thickness of
				// 0.2 give 3.2. Column tops and the load level of stage 2 both use this height.
				float slabTop = this.meshSize + this.elementSize / 2f;
				// baseOffset comes from the first child of a column group; if several groups
				// match, the last one found wins. It sets how far below slabTop the column bottoms
				// lie.
				foreach (GameObject sceneObject in UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
				{
					if (sceneObject.name == BarKeys.StringTable.ColumnGroupName())
					{
						foreach (Transform column in sceneObject.transform)
						{
							@this.baseOffset = column.localScale.y;
							break;
						}
					}
				}
				this.model = new Model();
				this.minX = float.Parse(@this.NumEtagey.text.Trim());
				float temporaryLoad = float.Parse(@this.Nvremen.text.Trim());
				float permanentLoad = float.Parse(@this.Npost.text.Trim());
				float temporaryFactor = float.Parse(@this.Kvremen.options[@this.Kvremen.value].text.Trim());
				float permanentFactor = float.Parse(@this.Kpost.options[@this.Kpost.value].text.Trim());
				this.maxX = temporaryLoad + permanentLoad;
				// minZ is the total load divided by the sum of each load over its own factor.
				// Loads 3 and 2 with factors 1.2 and 1.1 give 5 / (2.5 + 1.818) ≈ 1.158. A zero
				// factor, or both loads zero, yields infinity or NaN.
				this.minZ = this.maxX / (temporaryLoad / temporaryFactor + permanentLoad / permanentFactor);
				this.nodePositions = new List<UnityEngine.Vector3>();
				List<UnityEngine.Vector3> vertices = new List<UnityEngine.Vector3>();
				List<GameObject> slabTriangles = new List<GameObject>();
				// Collects every slab-triangle vertex in world space, plus one point per column
				// and pylon bottom. Each coordinate is rounded to four decimals away from zero, so
				// corners shared by neighbouring triangles compare equal.
				foreach (GameObject sceneObject in UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
				{
					if (sceneObject.name == BarKeys.StringTable.SlabTriangleName())
					{
						slabTriangles.Add(sceneObject.gameObject);
						MeshFilter meshFilter = sceneObject.GetComponent<MeshFilter>();
						UnityEngine.Matrix4x4 localToWorld = sceneObject.transform.localToWorldMatrix;
						for (int v = 0; v < meshFilter.mesh.vertices.Length; v++)
						{
							UnityEngine.Vector3 worldVertex = localToWorld.MultiplyPoint3x4(meshFilter.mesh.vertices[v]);
							decimal roundedX = Math.Round((decimal)worldVertex.x, 4, MidpointRounding.AwayFromZero);
							decimal roundedY = Math.Round((decimal)worldVertex.y, 4, MidpointRounding.AwayFromZero);
							decimal roundedZ = Math.Round((decimal)worldVertex.z, 4, MidpointRounding.AwayFromZero);
							vertices.Add(new UnityEngine.Vector3((float)roundedX, (float)roundedY, (float)roundedZ));
						}
					}
					if (sceneObject.name == BarKeys.StringTable.ColumnGroupName())
					{
						foreach (Transform column in sceneObject.transform)
						{
							decimal roundedX = Math.Round((decimal)column.position.x, 4, MidpointRounding.AwayFromZero);
							// The bottom height is slabTop less baseOffset, the same for every
							// column. The point is also kept in nodePositions as a support.
							decimal roundedY = Math.Round((decimal)(slabTop - @this.baseOffset), 4, MidpointRounding.AwayFromZero);
							decimal roundedZ = Math.Round((decimal)column.position.z, 4, MidpointRounding.AwayFromZero);
							vertices.Add(new UnityEngine.Vector3((float)roundedX, (float)roundedY, (float)roundedZ));
							this.nodePositions.Add(new UnityEngine.Vector3((float)roundedX, (float)roundedY, (float)roundedZ));
						}
					}
					if (sceneObject.name == BarKeys.StringTable.PylonGroupName())
					{
						foreach (Transform pylon in sceneObject.transform)
						{
							decimal roundedX = Math.Round((decimal)pylon.position.x, 4, MidpointRounding.AwayFromZero);
							decimal roundedY = Math.Round((decimal)(slabTop - @this.baseOffset), 4, MidpointRounding.AwayFromZero);
							decimal roundedZ = Math.Round((decimal)pylon.position.z, 4, MidpointRounding.AwayFromZero);
							vertices.Add(new UnityEngine.Vector3((float)roundedX, (float)roundedY, (float)roundedZ));
							this.nodePositions.Add(new UnityEngine.Vector3((float)roundedX, (float)roundedY, (float)roundedZ));
						}
					}
				}
				// Distinct merges the rounded duplicates, so each shared corner becomes one node.
				UnityEngine.Vector3[] uniquePoints = vertices.Distinct().ToArray();
				int nodeIndex = 0;
				foreach (UnityEngine.Vector3 point in uniquePoints)
				{
					// Unity's y-up point maps to the model as (x, z, y), making the model's Z
					// vertical; every later comparison swaps y and z the same way. Node labels are
					// the running index as text and are used for lookups by label.
					this.model.Nodes.Add(new BriefFiniteElementNet.Node(point.x, (double)point.z, (double)point.y)
					{
						Label = nodeIndex.ToString()
					});
					nodeIndex++;
				}
				// Second pass over the slab objects. Each mesh's first three world vertices are
				// rounded again, matched to node labels and joined into one triangle element.
				foreach (GameObject triangleObject in slabTriangles)
				{
					List<UnityEngine.Vector3> corners = new List<UnityEngine.Vector3>();
					MeshFilter triangleMesh = triangleObject.GetComponent<MeshFilter>();
					UnityEngine.Matrix4x4 triangleToWorld = triangleObject.transform.localToWorldMatrix;
					for (int v = 0; v < triangleMesh.mesh.vertices.Length; v++)
					{
						corners.Add(triangleToWorld.MultiplyPoint3x4(triangleMesh.mesh.vertices[v]));
					}
					UnityEngine.Vector3 first = corners[0];
					UnityEngine.Vector3 second = corners[1];
					UnityEngine.Vector3 third = corners[2];
					decimal firstX = Math.Round((decimal)first.x, 4, MidpointRounding.AwayFromZero);
					decimal firstY = Math.Round((decimal)first.y, 4, MidpointRounding.AwayFromZero);
					decimal firstZ = Math.Round((decimal)first.z, 4, MidpointRounding.AwayFromZero);
					decimal secondX = Math.Round((decimal)second.x, 4, MidpointRounding.AwayFromZero);
					decimal secondY = Math.Round((decimal)second.y, 4, MidpointRounding.AwayFromZero);
					decimal secondZ = Math.Round((decimal)second.z, 4, MidpointRounding.AwayFromZero);
					decimal thirdX = Math.Round((decimal)third.x, 4, MidpointRounding.AwayFromZero);
					decimal thirdY = Math.Round((decimal)third.y, 4, MidpointRounding.AwayFromZero);
					decimal thirdZ = Math.Round((decimal)third.z, 4, MidpointRounding.AwayFromZero);
					string firstLabel = BarKeys.StringTable.EmptyLabel();
					string secondLabel = BarKeys.StringTable.EmptyLabel();
					string thirdLabel = BarKeys.StringTable.EmptyLabel();
					// Matching compares the rounded node X, Y and Z to the corner's x, z and y. A
					// corner that matches no node keeps the empty label.
					foreach (BriefFiniteElementNet.Node node in this.model.Nodes)
					{
						decimal nodeX = Math.Round((decimal)node.Location.X, 4, MidpointRounding.AwayFromZero);
						decimal nodeY = Math.Round((decimal)node.Location.Y, 4, MidpointRounding.AwayFromZero);
						decimal nodeZ = Math.Round((decimal)node.Location.Z, 4, MidpointRounding.AwayFromZero);
						if ((float)nodeX == (float)firstX && (float)nodeY == (float)firstZ && (float)nodeZ == (float)firstY)
						{
							firstLabel = node.Label;
						}
						if ((float)nodeX == (float)secondX && (float)nodeY == (float)secondZ && (float)nodeZ == (float)secondY)
						{
							secondLabel = node.Label;
						}
						if ((float)nodeX == (float)thirdX && (float)nodeY == (float)thirdZ && (float)nodeZ == (float)thirdY)
						{
							thirdLabel = node.Label;
						}
					}
					// Each triangle gets its own material with Young's modulus 6e9 and Poisson
					// ratio 0.16, and a section whose thickness is the bound box height.
					UniformIsotropicMaterial slabMaterial = UniformIsotropicMaterial.CreateFromYoungPoisson(6000000000.0, 0.16);
					UniformParametric2DSection slabSection = new UniformParametric2DSection((double)this.elementSize);
					TriangleElement triangleElement = new TriangleElement
					{
						Material = slabMaterial,
						Section = slabSection
					};
					triangleElement.Nodes[0] = this.model.Nodes[firstLabel];
					triangleElement.Nodes[1] = this.model.Nodes[secondLabel];
					triangleElement.Nodes[2] = this.model.Nodes[thirdLabel];
					this.model.Elements.Add(triangleElement);
				}
				new GameObject(BarKeys.StringTable.SolverRootName());
				this.elementIndices = new List<int>();
				int barIndex = 0;
				// Third scene pass: one bar element per column and pylon. Each bar runs from its
				// bottom support node up to the node at slabTop with the same x and z, which is
				// found only if a slab triangle has a vertex there.
				foreach (GameObject sceneObject in UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
				{
					if (sceneObject.name == BarKeys.StringTable.ColumnGroupName())
					{
						foreach (Transform column in sceneObject.transform)
						{
							decimal bottomX = Math.Round((decimal)column.position.x, 4, MidpointRounding.AwayFromZero);
							decimal bottomHeight = Math.Round((decimal)(slabTop - @this.baseOffset), 4, MidpointRounding.AwayFromZero);
							decimal bottomZ = Math.Round((decimal)column.position.z, 4, MidpointRounding.AwayFromZero);
							decimal topX = Math.Round((decimal)column.position.x, 4, MidpointRounding.AwayFromZero);
							decimal topHeight = Math.Round((decimal)slabTop, 4, MidpointRounding.AwayFromZero);
							decimal topZ = Math.Round((decimal)column.position.z, 4, MidpointRounding.AwayFromZero);
							string bottomLabel = BarKeys.StringTable.EmptyLabel();
							string topLabel = BarKeys.StringTable.EmptyLabel();
							foreach (BriefFiniteElementNet.Node node in this.model.Nodes)
							{
								if (Math.Round((decimal)node.Location.X, 4, MidpointRounding.AwayFromZero) == bottomX && Math.Round((decimal)node.Location.Z, 4, MidpointRounding.AwayFromZero) == bottomHeight && Math.Round((decimal)node.Location.Y, 4, MidpointRounding.AwayFromZero) == bottomZ)
								{
									bottomLabel = node.Label;
								}
								// When the top node is found, the column's weight is added to it
								// as a load along negative Z. With baseOffset 3 and localScale.z
								// 0.4, 3·0.2·0.4·2500·1.1·9.81 ≈ 6474.6.
								if (node.Location.X == (float)topX && node.Location.Y == (float)topZ && node.Location.Z == (float)topHeight)
								{
									topLabel = node.Label;
									float columnWeight = @this.baseOffset * 0.2f * column.localScale.z * 2500f * 1.1f * 9.81f;
									BriefFiniteElementNet.NodalLoad columnLoad = new BriefFiniteElementNet.NodalLoad(new BriefFiniteElementNet.Force(0.0, 0.0, (double)(0f - columnWeight), 0.0, 0.0, 0.0));
									node.Loads.Add(columnLoad);
								}
							}
							// Any exception while building the bar skips that column: no element
							// is added, and neither elementIndices nor barIndex advances.
							try
							{
								UniformIsotropicMaterial columnMaterial = UniformIsotropicMaterial.CreateFromYoungPoisson(30000000000.0, 0.16);
								// Columns and pylons use the same material values, Young's modulus
								// 3e10 with Poisson ratio 0.16, and the same parametric section
								// values.
								UniformParametric1DSection columnSection = new UniformParametric1DSection(100000.0, 1000000.0, 1000000.0);
								// The label is the column's name, the separator and barIndex.
								// Stage 5 finds a column's bars by this name prefix.
								BriefFiniteElementNet.Element element = new BarElement(this.model.Nodes[bottomLabel], this.model.Nodes[topLabel])
								{
									Label = column.name + BarKeys.StringTable.LabelSeparator() + barIndex.ToString()
								};
								(element as BarElement).Material = columnMaterial;
								(element as BarElement).Section = columnSection;
								this.model.Elements.Add(element);
								// elementIndices gets one entry per column or pylon bar. Its count is
								// subtracted from the element count in case 4 to give sampleCount.
								this.elementIndices.Add(1);
								barIndex++;
							}
							catch
							{
							}
						}
					}
					// Pylons are handled the same way as columns, with the top load using the
					// pylon's own localScale.z.
					if (sceneObject.name == BarKeys.StringTable.PylonGroupName())
					{
						foreach (Transform pylon in sceneObject.transform)
						{
							decimal bottomX = Math.Round((decimal)pylon.position.x, 4, MidpointRounding.AwayFromZero);
							decimal bottomHeight = Math.Round((decimal)(slabTop - @this.baseOffset), 4, MidpointRounding.AwayFromZero);
							decimal bottomZ = Math.Round((decimal)pylon.position.z, 4, MidpointRounding.AwayFromZero);
							decimal topX = Math.Round((decimal)pylon.position.x, 4, MidpointRounding.AwayFromZero);
							decimal topHeight = Math.Round((decimal)slabTop, 4, MidpointRounding.AwayFromZero);
							decimal topZ = Math.Round((decimal)pylon.position.z, 4, MidpointRounding.AwayFromZero);
							string bottomLabel = BarKeys.StringTable.EmptyLabel();
							string topLabel = BarKeys.StringTable.EmptyLabel();
							foreach (BriefFiniteElementNet.Node node in this.model.Nodes)
							{
								if (node.Location.X == (float)bottomX && node.Location.Y == (float)bottomZ && node.Location.Z == (float)bottomHeight)
								{
									bottomLabel = node.Label;
								}
								if (node.Location.X == (float)topX && node.Location.Y == (float)topZ && node.Location.Z == (float)topHeight)
								{
									topLabel = node.Label;
									float pylonWeight = @this.baseOffset * 0.2f * pylon.localScale.z * 2500f * 1.1f * 9.81f;
									BriefFiniteElementNet.NodalLoad pylonLoad = new BriefFiniteElementNet.NodalLoad(new BriefFiniteElementNet.Force(0.0, 0.0, (double)(0f - pylonWeight), 0.0, 0.0, 0.0));
									node.Loads.Add(pylonLoad);
								}
							}
							try
							{
								UniformIsotropicMaterial pylonMaterial = UniformIsotropicMaterial.CreateFromYoungPoisson(30000000000.0, 0.16);
								UniformParametric1DSection pylonSection = new UniformParametric1DSection(100000.0, 1000000.0, 1000000.0);
								BriefFiniteElementNet.Element element = new BarElement(this.model.Nodes[bottomLabel], this.model.Nodes[topLabel])
								{
									Label = pylon.name + BarKeys.StringTable.LabelSeparator() + barIndex.ToString()
								};
								(element as BarElement).Material = pylonMaterial;
								(element as BarElement).Section = pylonSection;
								this.model.Elements.Add(element);
								this.elementIndices.Add(1);
								barIndex++;
							}
							catch
							{
							}
						}
					}
				}
				this.currentValue = new WaitForSeconds(0.1f);
				this.state = 2;
				return true;
			}
			case 2:
			{
				this.state = -1;
				// Every node at a support point is fixed in all six degrees of freedom; the y and
				// z swap matches node creation.
				foreach (BriefFiniteElementNet.Node node in this.model.Nodes)
				{
					foreach (UnityEngine.Vector3 support in this.nodePositions)
					{
						if (node.Location.X == (double)support.x && node.Location.Y == (double)support.z && node.Location.Z == (double)support.y)
						{
							node.Constraints = new BriefFiniteElementNet.Constraint(DofConstraint.Fixed, DofConstraint.Fixed, DofConstraint.Fixed, DofConstraint.Fixed, DofConstraint.Fixed, DofConstraint.Fixed);
						}
					}
				}
				// The load per top node is maxX·9.81·ElementScale² plus a self-weight term built
				// from the thickness. With maxX 5, ElementScale 0.5 and thickness 0.2, this gives
				// 12.26 + 1348.88 ≈ 1361.14, applied downward.
				float liveLoad = this.maxX * 9.81f * @this.ElementScale * @this.ElementScale;
				float selfWeight = this.elementSize * @this.ElementScale * @this.ElementScale * 9.81f * 2500f * 1.1f;
				float totalLoad = liveLoad + selfWeight;
				// One NodalLoad instance is added to every node whose vertical coordinate equals
				// the rounded top face. This includes the column top nodes, which already carry
				// their weight.
				BriefFiniteElementNet.NodalLoad areaLoad = new BriefFiniteElementNet.NodalLoad(new BriefFiniteElementNet.Force(0.0, 0.0, (double)(0f - totalLoad), 0.0, 0.0, 0.0));
				decimal topLevel = Math.Round((decimal)@this.BoundBox.transform.position.y + (decimal)(@this.BoundBox.transform.localScale.y / 2f), 4, MidpointRounding.AwayFromZero);
				foreach (BriefFiniteElementNet.Node node in this.model.Nodes)
				{
					if (node.Location.Z == (float)topLevel)
					{
						node.Loads.Add(areaLoad);
					}
				}
				// SetProgress is called with a growing second value in later stages, reaching 1 in
				// stage 16.
				@this.LoadRangeSlider.SetProgress(0f, 0.3f);
				this.currentValue = new WaitForSeconds(0.1f);
				this.state = 3;
				return true;
			}
			case 3:
			{
				this.state = -1;
				UnityEngine.Object.Destroy(GameObject.Find(BarKeys.StringTable.TemporaryObjectName()));
				// Solves the default load case with the conjugate-gradient solver. All later
				// stress, displacement and reaction reads depend on this step.
				this.model.Solve(BuiltInSolverType.ConjugateGradient);
				@this.LoadRangeSlider.SetProgress(0f, 0.5f);
				this.currentValue = new WaitForSeconds(0.1f);
				this.state = 4;
				return true;
			}
			case 4:
			{
				this.state = -1;
				// Reactions go to the owner's lists, kept parallel: entry i of measuredValues
				// belongs to entry i of the owner's nodePositions. The loop reads this runner's
				// own nodePositions, which is a separate list.
				@this.measuredValues = new List<double>();
				@this.nodePositions = new List<UnityEngine.Vector3>();
				new GameObject(BarKeys.StringTable.ReactionRootName());
				foreach (BriefFiniteElementNet.Node node in this.model.Nodes)
				{
					foreach (UnityEngine.Vector3 support in this.nodePositions)
					{
						if (node.Location.X == (double)support.x && node.Location.Y == (double)support.z && node.Location.Z == (double)support.y)
						{
							BriefFiniteElementNet.Force supportReaction = node.GetSupportReaction();
							// The vertical reaction Fz is divided by 9800 and rounded to two
							// decimals, so Fz 49000 gives 5.0.
							double reaction = Math.Round(supportReaction.Fz / 9800.0, 2);
							@this.measuredValues.Add(reaction);
							@this.nodePositions.Add(support);
						}
					}
				}
				this.nodeLoads = new List<float>();
				this.nodeDisplacementsX = new List<float>();
				this.nodeDisplacementsY = new List<float>();
				this.nodeDisplacementsZ = new List<float>();
				this.stressValues = new List<float>();
				this.triangleElements = new List<TriangleElement>();
				this.vonMisesStresses = new List<float>();
				this.strainsX = new List<float>();
				this.strainsY = new List<float>();
				this.strainsZ = new List<float>();
				this.colorValues = new List<float>();
				this.scaleValues = new List<float>();
				// Bars were added after all triangles, so this count equals the number of
				// triangles, which sit at indices from 0.
				this.sampleCount = this.model.Elements.Count - this.elementIndices.Count;
				this.centerX = @this.GetRebarStrength();
				this.centerZ = float.Parse(@this.Kzapasa.options[@this.Kzapasa.value].text.Trim());
				this.sizeX = float.Parse(@this.ConcreteCoverInput.text) / 1000f;
				this.sizeZ = float.Parse(@this.TreshinaDiam.options[@this.TreshinaDiam.value].text.Trim()) / 1000f;
				this.top = this.elementSize - this.sizeX * 2f;
				this.bottom = @this.GetStabilityFactor();
				// In the first half of the triangles, moments come from the upper-face stress; the
				// second loop uses the lower face instead. Each triangle's work sits in a try, so
				// a failure skips the rest of that triangle.
				for (int i = 0; i < this.sampleCount / 2; i++)
				{
					try
					{
						TriangleElement triangle = this.model.Elements[i] as TriangleElement;
						TransformManagerL2G transformation = triangle.GetTransformationManager();
						// Stress is sampled at the iso point (1/6, 1/6), with the third coordinate
						// -1 for lowerStress and +1 for upperStress, then transformed to global
						// axes.
						CauchyStressTensor lowerStress = transformation.TransformLocalToGlobal(triangle.GetLocalInternalStress(LoadCase.DefaultLoadCase, new double[3]
						{
							1.0 / 6.0,
							1.0 / 6.0,
							-1.0
						}));
						CauchyStressTensor upperStress = transformation.TransformLocalToGlobal(triangle.GetLocalInternalStress(LoadCase.DefaultLoadCase, new double[3]
						{
							1.0 / 6.0,
							1.0 / 6.0,
							1.0
						}));
						this.nodeDisplacementsX.Add((float)lowerStress.S11);
						this.nodeDisplacementsY.Add((float)lowerStress.S22);
						this.nodeDisplacementsZ.Add((float)upperStress.S11);
						this.stressValues.Add((float)upperStress.S22);
						// The first node's displacement is scaled by 1000 and its Z divided by
						// minZ: -0.0015 becomes -1.5, then -1.25 with minZ 1.2.
						Vector displacement = 1.0 * 1000.0 * triangle.Nodes[0].GetNodalDisplacement().Displacements;
						this.nodeLoads.Add((float)displacement.Z / this.minZ);
						// S·t³/12/t·2 equals S·t²/6, so a stress of 1e6 with thickness 0.2 gives
						// 1e6·0.04/6 ≈ 6666.7.
						float momentX = (float)(upperStress.S11 * 1.0 * this.elementSize * this.elementSize * this.elementSize / 12.0 / this.elementSize * 2.0);
						float momentY = (float)(upperStress.S22 * 1.0 * this.elementSize * this.elementSize * this.elementSize / 12.0 / this.elementSize * 2.0);
						this.strainsX.Add(momentY);
						this.vonMisesStresses.Add(momentX);
						// The strength-based value is moment / 9800 / (centerX·(t − 2·cover)).
						// With moment 6666.7, centerX 350, t 0.2 and cover 0.025, this is 0.6803 /
						// 52.5 ≈ 0.01296.
						float areaY = momentY / 9800f / (this.centerX * (this.elementSize - this.sizeX * 2f));
						// The crack-based value is bottom times the square root of a product
						// containing the moment. A negative moment makes the root NaN, which the
						// next check turns into 0.
						double crackAreaY = this.bottom * Math.Sqrt(1166.8611435239206 * (momentY / 9800f / ((this.top - this.top / 6f) * 2.038736E+07f)) * (this.elementSize / 2f) * this.sizeZ);
						if (float.IsNaN((float)crackAreaY))
						{
							crackAreaY = 0.0;
						}
						float areaX = momentX / 9800f / (this.centerX * (this.elementSize - this.sizeX * 2f));
						double crackAreaX = this.bottom * Math.Sqrt(1166.8611435239206 * (momentX / 9800f / ((this.top - this.top / 6f) * 2.038736E+07f)) * (this.elementSize / 2f) * this.sizeZ);
						if (float.IsNaN((float)crackAreaX))
						{
							crackAreaX = 0.0;
						}
						// Only negative moments give a nonzero entry: the larger of the two
						// magnitudes times centerZ. Since crackAreaY was reset to 0 for a negative
						// moment, this works out to |areaY|·centerZ. A non-negative moment adds 0.
						if (momentY < 0f)
						{
							if (Math.Abs(areaY) <= Math.Abs(crackAreaY))
							{
								this.strainsZ.Add((float)Math.Abs(crackAreaY * (double)this.centerZ));
							}
							if (Math.Abs(areaY) > Math.Abs(crackAreaY))
							{
								this.strainsZ.Add((float)Math.Abs(areaY * (double)this.centerZ));
							}
						}
						if (momentY >= 0f)
						{
							this.strainsZ.Add(0f);
						}
						// The same choice for the X moment goes into strainsY.
						if (momentX < 0f)
						{
							if (Math.Abs(areaX) <= Math.Abs(crackAreaX))
							{
								this.strainsY.Add((float)Math.Abs(crackAreaX * (double)this.centerZ));
							}
							if (Math.Abs(areaX) > Math.Abs(crackAreaX))
							{
								this.strainsY.Add((float)Math.Abs(areaX * (double)this.centerZ));
							}
						}
						if (momentX >= 0f)
						{
							this.strainsY.Add(0f);
						}
						// Recorded after the value lists, so its position lines up with their
						// entries.
						this.triangleElements.Add(triangle);
					}
					catch
					{
					}
				}
				// Second half: the same steps, but the lists receive the faces in swapped order
				// and the moments come from the lower-face stress.
				for (int j = this.sampleCount / 2; j < this.sampleCount; j++)
				{
					try
					{
						TriangleElement triangle = this.model.Elements[j] as TriangleElement;
						TransformManagerL2G transformation = triangle.GetTransformationManager();
						CauchyStressTensor upperStress = transformation.TransformLocalToGlobal(triangle.GetLocalInternalStress(LoadCase.DefaultLoadCase, new double[3]
						{
							1.0 / 6.0,
							1.0 / 6.0,
							1.0
						}));
						CauchyStressTensor lowerStress = transformation.TransformLocalToGlobal(triangle.GetLocalInternalStress(LoadCase.DefaultLoadCase, new double[3]
						{
							1.0 / 6.0,
							1.0 / 6.0,
							-1.0
						}));
						this.nodeDisplacementsX.Add((float)upperStress.S11);
						this.nodeDisplacementsY.Add((float)upperStress.S22);
						this.nodeDisplacementsZ.Add((float)lowerStress.S11);
						this.stressValues.Add((float)lowerStress.S22);
						Vector displacement = 1.0 * 1000.0 * triangle.Nodes[0].GetNodalDisplacement().Displacements;
						this.nodeLoads.Add((float)displacement.Z / this.minZ);
						float momentX = (float)(lowerStress.S11 * 1.0 * this.elementSize * this.elementSize * this.elementSize / 12.0 / this.elementSize * 2.0);
						float momentY = (float)(lowerStress.S22 * 1.0 * this.elementSize * this.elementSize * this.elementSize / 12.0 / this.elementSize * 2.0);
						this.strainsX.Add(momentY);
						this.vonMisesStresses.Add(momentX);
						float areaY = momentY / 9800f / (this.centerX * (this.elementSize - this.sizeX * 2f));
						double crackAreaY = this.bottom * Math.Sqrt(1166.8611435239206 * (momentY / 9800f / ((this.top - this.top / 6f) * 2.038736E+07f)) * (this.elementSize / 2f) * this.sizeZ);
						if (float.IsNaN((float)crackAreaY))
						{
							crackAreaY = 0.0;
						}
						float areaX = momentX / 9800f / (this.centerX * (this.elementSize - this.sizeX * 2f));
						double crackAreaX = this.bottom * Math.Sqrt(1166.8611435239206 * (momentX / 9800f / ((this.top - this.top / 6f) * 2.038736E+07f)) * (this.elementSize / 2f) * this.sizeZ);
						if (float.IsNaN((float)crackAreaX))
						{
							crackAreaX = 0.0;
						}
						if (momentY < 0f)
						{
							if (Math.Abs(areaY) <= Math.Abs(crackAreaY))
							{
								this.strainsZ.Add((float)Math.Abs(crackAreaY * (double)this.centerZ));
							}
							if (Math.Abs(areaY) > Math.Abs(crackAreaY))
							{
								this.strainsZ.Add((float)Math.Abs(areaY * (double)this.centerZ));
							}
						}
						if (momentY >= 0f)
						{
							this.strainsZ.Add(0f);
						}
						if (momentX < 0f)
						{
							if (Math.Abs(areaX) <= Math.Abs(crackAreaX))
							{
								this.strainsY.Add((float)Math.Abs(crackAreaX * (double)this.centerZ));
							}
							if (Math.Abs(areaX) > Math.Abs(crackAreaX))
							{
								this.strainsY.Add((float)Math.Abs(areaX * (double)this.centerZ));
							}
						}
						if (momentX >= 0f)
						{
							this.strainsY.Add(0f);
						}
						this.triangleElements.Add(triangle);
					}
					catch
					{
					}
				}
				this.currentValue = new WaitForSeconds(0.1f);
				this.state = 5;
				return true;
			}
			case 5:
			{
				this.state = -1;
				// limit starts at 1000 and becomes the larger maximum of strainsY and strainsZ
				// times sliderFactor. Maxima of 0.002 and 0.001 with a slider value of 1.5 give
				// 0.003; equal maxima leave 1000. Max throws on an empty list.
				float limit = 1000f;
				float sliderFactor = 1000f;
				// When the slider is not interactable, sliderFactor stays at 1000.
				if (@this.Slider.interactable)
				{
					sliderFactor = @this.Slider.value;
				}
				if (this.strainsY.Max() > this.strainsZ.Max())
				{
					limit = this.strainsY.Max() * sliderFactor;
				}
				if (this.strainsZ.Max() > this.strainsY.Max())
				{
					limit = this.strainsZ.Max() * sliderFactor;
				}
				// Stage 5 repeats the stress reads of stage 4, appending again to the stress and
				// moment lists and to triangleElements. It fills colorValues and scaleValues from
				// the non-negative moments.
				for (int k = 0; k < this.sampleCount / 2; k++)
				{
					try
					{
						TriangleElement triangle = (TriangleElement)this.model.Elements[k];
						TransformManagerL2G transformation = triangle.GetTransformationManager();
						CauchyStressTensor lowerStress = transformation.TransformLocalToGlobal(triangle.GetLocalInternalStress(LoadCase.DefaultLoadCase, new double[3]
						{
							1.0 / 6.0,
							1.0 / 6.0,
							-1.0
						}));
						CauchyStressTensor upperStress = transformation.TransformLocalToGlobal(triangle.GetLocalInternalStress(LoadCase.DefaultLoadCase, new double[3]
						{
							1.0 / 6.0,
							1.0 / 6.0,
							1.0
						}));
						this.nodeDisplacementsX.Add((float)lowerStress.S11);
						this.nodeDisplacementsY.Add((float)lowerStress.S22);
						this.nodeDisplacementsZ.Add((float)upperStress.S11);
						this.stressValues.Add((float)upperStress.S22);
						float momentX = (float)(upperStress.S11 * 1.0 * this.elementSize * this.elementSize * this.elementSize / 12.0 / this.elementSize * 2.0);
						float momentY = (float)(upperStress.S22 * 1.0 * this.elementSize * this.elementSize * this.elementSize / 12.0 / this.elementSize * 2.0);
						this.strainsX.Add(momentY);
						this.vonMisesStresses.Add(momentX);
						float areaY = momentY / 9800f / (this.centerX * (this.elementSize - this.sizeX * 2f));
						double crackAreaY = this.bottom * Math.Sqrt(1166.8611435239206 * (momentY / 9800f / ((this.top - this.top / 6f) * 2.038736E+07f)) * (this.elementSize / 2f) * this.sizeZ);
						if (float.IsNaN((float)crackAreaY))
						{
							crackAreaY = 0.0;
						}
						float areaX = momentX / 9800f / (this.centerX * (this.elementSize - this.sizeX * 2f));
						double crackAreaX = this.bottom * Math.Sqrt(1166.8611435239206 * (momentX / 9800f / ((this.top - this.top / 6f) * 2.038736E+07f)) * (this.elementSize / 2f) * this.sizeZ);
						if (float.IsNaN((float)crackAreaX))
						{
							crackAreaX = 0.0;
						}
						// For a non-negative moment the larger magnitude is taken, and a value
						// above limit is replaced by limit·centerZ. With limit 0.003 and centerZ
						// 1.15, an area of 0.004 becomes 0.00345. A negative moment adds 0.
						if (momentY >= 0f)
						{
							if (Math.Abs(areaY) <= Math.Abs(crackAreaY))
							{
								if (Math.Abs(crackAreaY) < (double)limit)
								{
									this.scaleValues.Add((float)Math.Abs(crackAreaY * (double)this.centerZ));
								}
								if (Math.Abs(crackAreaY) > (double)limit)
								{
									this.scaleValues.Add(limit * this.centerZ);
								}
							}
							if (Math.Abs(areaY) > Math.Abs(crackAreaY))
							{
								if (Math.Abs(areaY) < limit)
								{
									this.scaleValues.Add((float)Math.Abs(areaY * (double)this.centerZ));
								}
								if (Math.Abs(areaY) > limit)
								{
									this.scaleValues.Add(limit * this.centerZ);
								}
							}
						}
						if (momentY < 0f)
						{
							this.scaleValues.Add(0f);
						}
						if (momentX >= 0f)
						{
							if (Math.Abs(areaX) <= Math.Abs(crackAreaX))
							{
								if (Math.Abs(crackAreaX) < (double)limit)
								{
									this.colorValues.Add((float)Math.Abs(crackAreaX * (double)this.centerZ));
								}
								if (Math.Abs(crackAreaX) > (double)limit)
								{
									this.colorValues.Add(limit * this.centerZ);
								}
							}
							if (Math.Abs(areaX) > Math.Abs(crackAreaX))
							{
								if (Math.Abs(areaX) < limit)
								{
									this.colorValues.Add((float)Math.Abs(areaX * (double)this.centerZ));
								}
								if (Math.Abs(areaX) > limit)
								{
									this.colorValues.Add(limit * this.centerZ);
								}
							}
						}
						if (momentX < 0f)
						{
							this.colorValues.Add(0f);
						}
						this.triangleElements.Add(triangle);
					}
					catch
					{
					}
				}
				for (int l = this.sampleCount / 2; l < this.sampleCount; l++)
				{
					try
					{
						TriangleElement triangle = (TriangleElement)this.model.Elements[l];
						TransformManagerL2G transformation = triangle.GetTransformationManager();
						CauchyStressTensor upperStress = transformation.TransformLocalToGlobal(triangle.GetLocalInternalStress(LoadCase.DefaultLoadCase, new double[3]
						{
							1.0 / 6.0,
							1.0 / 6.0,
							1.0
						}));
						CauchyStressTensor lowerStress = transformation.TransformLocalToGlobal(triangle.GetLocalInternalStress(LoadCase.DefaultLoadCase, new double[3]
						{
							1.0 / 6.0,
							1.0 / 6.0,
							-1.0
						}));
						this.nodeDisplacementsX.Add((float)upperStress.S11);
						this.nodeDisplacementsY.Add((float)upperStress.S22);
						this.nodeDisplacementsZ.Add((float)lowerStress.S11);
						this.stressValues.Add((float)lowerStress.S22);
						float momentX = (float)(lowerStress.S11 * 1.0 * this.elementSize * this.elementSize * this.elementSize / 12.0 / this.elementSize * 2.0);
						float momentY = (float)(lowerStress.S22 * 1.0 * this.elementSize * this.elementSize * this.elementSize / 12.0 / this.elementSize * 2.0);
						this.strainsX.Add(momentY);
						this.vonMisesStresses.Add(momentX);
						float areaY = momentY / 9800f / (this.centerX * (this.elementSize - this.sizeX * 2f));
						double crackAreaY = this.bottom * Math.Sqrt(1166.8611435239206 * (momentY / 9800f / ((this.top - this.top / 6f) * 2.038736E+07f)) * (this.elementSize / 2f) * this.sizeZ);
						if (float.IsNaN((float)crackAreaY))
						{
							crackAreaY = 0.0;
						}
						float areaX = momentX / 9800f / (this.centerX * (this.elementSize - this.sizeX * 2f));
						double crackAreaX = this.bottom * Math.Sqrt(1166.8611435239206 * (momentX / 9800f / ((this.top - this.top / 6f) * 2.038736E+07f)) * (this.elementSize / 2f) * this.sizeZ);
						if (float.IsNaN((float)crackAreaX))
						{
							crackAreaX = 0.0;
						}
						if (momentY >= 0f)
						{
							if (Math.Abs(areaY) <= Math.Abs(crackAreaY))
							{
								if (Math.Abs(crackAreaY) < (double)limit)
								{
									this.scaleValues.Add((float)Math.Abs(crackAreaY * (double)this.centerZ));
								}
								if (Math.Abs(crackAreaY) > (double)limit)
								{
									this.scaleValues.Add(limit * this.centerZ);
								}
							}
							if (Math.Abs(areaY) > Math.Abs(crackAreaY))
							{
								if (Math.Abs(areaY) < limit)
								{
									this.scaleValues.Add((float)Math.Abs(areaY * (double)this.centerZ));
								}
								if (Math.Abs(areaY) > limit)
								{
									this.scaleValues.Add(limit * this.centerZ);
								}
							}
						}
						if (momentY < 0f)
						{
							this.scaleValues.Add(0f);
						}
						if (momentX >= 0f)
						{
							if (Math.Abs(areaX) <= Math.Abs(crackAreaX))
							{
								if (Math.Abs(crackAreaX) < (double)limit)
								{
									this.colorValues.Add((float)Math.Abs(crackAreaX * (double)this.centerZ));
								}
								if (Math.Abs(crackAreaX) > (double)limit)
								{
									this.colorValues.Add(limit * this.centerZ);
								}
							}
							if (Math.Abs(areaX) > Math.Abs(crackAreaX))
							{
								if (Math.Abs(areaX) < limit)
								{
									this.colorValues.Add((float)Math.Abs(areaX * (double)this.centerZ));
								}
								if (Math.Abs(areaX) > limit)
								{
									this.colorValues.Add(limit * this.centerZ);
								}
							}
						}
						if (momentX < 0f)
						{
							this.colorValues.Add(0f);
						}
						this.triangleElements.Add(triangle);
					}
					catch
					{
					}
				}
				// Collects every element whose runtime type name equals the bar type key; the try
				// skips any element that throws.
				List<BarElement> barElements = new List<BarElement>();
				for (int e = 0; e < this.model.Elements.Count; e++)
				{
					try
					{
						if (this.model.Elements[e].GetType().Name == BarKeys.StringTable.BarElementTypeName())
						{
							BarElement bar = this.model.Elements[e] as BarElement;
							barElements.Add(bar);
						}
					}
					catch
					{
					}
				}
				// For each created column object, sums the axial forces of bars whose labels begin
				// with the object's name. Each force is read just short of the bar's far end,
				// divided by 9.81 and multiplied by minX. A label shorter than the name throws in
				// Substring and is skipped.
				foreach (GameObject column in @this.createdObjects)
				{
					List<float> columnForces = new List<float>();
					for (int n = 0; n < barElements.Count; n++)
					{
						try
						{
							BarElement bar = barElements[n];
							if (bar.Label.Substring(0, column.name.Length) == column.name)
							{
								float axialForce = (float)bar.GetExactInternalForceAt(0.999999999).Fx / 9.81f;
								columnForces.Add(axialForce * this.minX);
							}
						}
						catch
						{
						}
					}
					// The second child's name is a ';'-separated record. Field 13 gets the force
					// sum divided by 1000, and fields 0 to 13 are joined again with
					// FieldSeparator. Fewer than 14 fields throws here, outside any try, and
					// fields after 13 are dropped.
					Transform info = column.gameObject.transform.GetChild(1);
					List<string> fields = info.name.Split(';').ToList();
					fields[13] = (columnForces.Sum() / 1000f).ToString();
					info.name = fields[0] + BarKeys.StringTable.FieldSeparator() + fields[1] + BarKeys.StringTable.FieldSeparator() + fields[2] + BarKeys.StringTable.FieldSeparator() + fields[3] + BarKeys.StringTable.FieldSeparator() + fields[4] + BarKeys.StringTable.FieldSeparator() + fields[5] + BarKeys.StringTable.FieldSeparator() + fields[6] + BarKeys.StringTable.FieldSeparator() + fields[7] + BarKeys.StringTable.FieldSeparator() + fields[8] + BarKeys.StringTable.FieldSeparator() + fields[9] + BarKeys.StringTable.FieldSeparator() + fields[10] + BarKeys.StringTable.FieldSeparator() + fields[11] + BarKeys.StringTable.FieldSeparator() + fields[12] + BarKeys.StringTable.FieldSeparator() + fields[13];
				}
				// Created labels get the same sum, read from the first child, written to field 12
				// and rejoined from fields 0 to 12.
				foreach (GameObject label in @this.createdLabels)
				{
					List<float> labelForces = new List<float>();
					for (int n = 0; n < barElements.Count; n++)
					{
						try
						{
							BarElement bar = barElements[n];
							if (bar.Label.Substring(0, label.name.Length) == label.name)
							{
								float axialForce = (float)bar.GetExactInternalForceAt(0.999999999).Fx / 9.81f;
								labelForces.Add(axialForce * this.minX);
							}
						}
						catch
						{
						}
					}
					Transform info = label.gameObject.transform.GetChild(0);
					List<string> fields = info.name.Split(';').ToList();
					fields[12] = (labelForces.Sum() / 1000f).ToString();
					info.name = fields[0] + BarKeys.StringTable.FieldSeparator() + fields[1] + BarKeys.StringTable.FieldSeparator() + fields[2] + BarKeys.StringTable.FieldSeparator() + fields[3] + BarKeys.StringTable.FieldSeparator() + fields[4] + BarKeys.StringTable.FieldSeparator() + fields[5] + BarKeys.StringTable.FieldSeparator() + fields[6] + BarKeys.StringTable.FieldSeparator() + fields[7] + BarKeys.StringTable.FieldSeparator() + fields[8] + BarKeys.StringTable.FieldSeparator() + fields[9] + BarKeys.StringTable.FieldSeparator() + fields[10] + BarKeys.StringTable.FieldSeparator() + fields[11] + BarKeys.StringTable.FieldSeparator() + fields[12];
				}
				@this.LoadRangeSlider.SetProgress(0f, 0.55f);
				this.currentValue = new WaitForSeconds(0.1f);
				this.state = 6;
				return true;
			}
			case 6:
			{
				this.state = -1;
				// Order matters, because stage 13 reads these entries by index.
				this.contourLevels = new List<List<float>>();
				this.contourLevels.Add(this.nodeLoads);
				this.contourLevels.Add(this.nodeDisplacementsX);
				this.contourLevels.Add(this.nodeDisplacementsY);
				this.contourLevels.Add(this.nodeDisplacementsZ);
				this.contourLevels.Add(this.stressValues);
				this.contourLevels.Add(this.vonMisesStresses);
				this.contourLevels.Add(this.strainsX);
				this.contourLevels.Add(this.strainsY);
				this.contourLevels.Add(this.strainsZ);
				this.contourLevels.Add(this.colorValues);
				this.contourLevels.Add(this.scaleValues);
				this.maxStress = @this.displasment.transform.position.y + 0.01f;
				DateTime startTime = DateTime.UtcNow;
				// Builds the displacement contour mesh under displasment, then adds a child whose
				// name is the maximum, the separator and the minimum, so the value range stays
				// with the diagram.
				@this.CombineElementMeshes(this.nodeLoads.Count, this.nodeLoads, this.triangleElements, new UnityEngine.Vector3(0f, this.maxStress, 0f), @this.displasment, @this.matFEM);
				float maxValue = this.nodeLoads.Max();
				float minValue = this.nodeLoads.Min();
				new GameObject(maxValue.ToString().Trim() + BarKeys.StringTable.FieldSeparator() + minValue.ToString().Trim()).transform.SetParent(@this.displasment.transform);
				@this.LoadRangeSlider.SetProgress(0f, 0.6f);
				// Logs only the whole seconds spent building this contour.
				int elapsedSeconds = (int)(DateTime.UtcNow - startTime).TotalSeconds;
				UnityEngine.Debug.Log(elapsedSeconds.ToString() + BarKeys.StringTable.SecondsSuffix());
				this.currentValue = new WaitForSeconds(1f);
				this.state = 7;
				return true;
			}
			case 7:
			{
				this.state = -1;
				// Moment X contour; its range label divides by 9800, so a moment of 6666.7 shows
				// about 0.68.
				@this.CombineElementMeshes(this.vonMisesStresses.Count, this.vonMisesStresses, this.triangleElements, new UnityEngine.Vector3(0f, this.maxStress, 0f), @this.MomentXDiagram, @this.matFEM);
				float maxValue = this.vonMisesStresses.Max() / 9800f;
				float minValue = this.vonMisesStresses.Min() / 9800f;
				new GameObject(maxValue.ToString().Trim() + BarKeys.StringTable.FieldSeparator() + minValue.ToString().Trim()).transform.SetParent(@this.MomentXDiagram.transform);
				@this.LoadRangeSlider.SetProgress(0f, 0.65f);
				this.currentValue = new WaitForSeconds(1f);
				this.state = 8;
				return true;
			}
			case 8:
			{
				this.state = -1;
				// The moment Y contour uses strainsX, which holds the S22 moments, with the same
				// 9800 divisor.
				@this.CombineElementMeshes(this.strainsX.Count, this.strainsX, this.triangleElements, new UnityEngine.Vector3(0f, this.maxStress, 0f), @this.MomentYDiagram, @this.matFEM);
				float maxValue = this.strainsX.Max() / 9800f;
				float minValue = this.strainsX.Min() / 9800f;
				new GameObject(maxValue.ToString().Trim() + BarKeys.StringTable.FieldSeparator() + minValue.ToString().Trim()).transform.SetParent(@this.MomentYDiagram.transform);
				@this.LoadRangeSlider.SetProgress(0f, 0.7f);
				this.currentValue = new WaitForSeconds(1f);
				this.state = 9;
				return true;
			}
			case 9:
			{
				this.state = -1;
				// The four rebar contours label their ranges divided by 0.0001, so a value of
				// 0.0013 shows as 13.
				@this.CombineElementMeshes(this.strainsY.Count, this.strainsY, this.triangleElements, new UnityEngine.Vector3(0f, this.maxStress, 0f), @this.AxLowerView, @this.matFEM);
				float maxValue = this.strainsY.Max() / 0.0001f;
				float minValue = this.strainsY.Min() / 0.0001f;
				new GameObject(maxValue.ToString().Trim() + BarKeys.StringTable.FieldSeparator() + minValue.ToString().Trim()).transform.SetParent(@this.AxLowerView.transform);
				@this.LoadRangeSlider.SetProgress(0f, 0.75f);
				this.currentValue = new WaitForSeconds(1f);
				this.state = 10;
				return true;
			}
			case 10:
			{
				this.state = -1;
				@this.CombineElementMeshes(this.strainsZ.Count, this.strainsZ, this.triangleElements, new UnityEngine.Vector3(0f, this.maxStress, 0f), @this.Ayniz, @this.matFEM);
				float maxValue = this.strainsZ.Max() / 0.0001f;
				float minValue = this.strainsZ.Min() / 0.0001f;
				new GameObject(maxValue.ToString().Trim() + BarKeys.StringTable.FieldSeparator() + minValue.ToString().Trim()).transform.SetParent(@this.Ayniz.transform);
				@this.LoadRangeSlider.SetProgress(0f, 0.8f);
				this.currentValue = new WaitForSeconds(1f);
				this.state = 11;
				return true;
			}
			case 11:
			{
				this.state = -1;
				@this.CombineElementMeshes(this.colorValues.Count, this.colorValues, this.triangleElements, new UnityEngine.Vector3(0f, this.maxStress, 0f), @this.Axverh, @this.matFEM);
				float maxValue = this.colorValues.Max() / 0.0001f;
				float minValue = this.colorValues.Min() / 0.0001f;
				new GameObject(maxValue.ToString().Trim() + BarKeys.StringTable.FieldSeparator() + minValue.ToString().Trim()).transform.SetParent(@this.Axverh.transform);
				@this.LoadRangeSlider.SetProgress(0f, 0.85f);
				this.currentValue = new WaitForSeconds(1f);
				this.state = 12;
				return true;
			}
			case 12:
			{
				this.state = -1;
				@this.CombineElementMeshes(this.scaleValues.Count, this.scaleValues, this.triangleElements, new UnityEngine.Vector3(0f, this.maxStress, 0f), @this.Ayverh, @this.matFEM);
				float maxValue = this.scaleValues.Max() / 0.0001f;
				float minValue = this.scaleValues.Min() / 0.0001f;
				new GameObject(maxValue.ToString().Trim() + BarKeys.StringTable.FieldSeparator() + minValue.ToString().Trim()).transform.SetParent(@this.Ayverh.transform);
				@this.LoadRangeSlider.SetProgress(0f, 0.9f);
				this.currentValue = new WaitForSeconds(1f);
				this.state = 13;
				return true;
			}
			case 13:
			{
				this.state = -1;
				// The displacement and moment value fields are built only when CreateDataSet is
				// on. The moment maxima and minima divided by 10000 are stored on the owner.
				if (@this.CreateDataSet.isOn)
				{
					@this.diagramRoot = new GameObject(BarKeys.StringTable.DisplacementSetName());
					@this.BuildValueField(this.contourLevels[0], this.triangleElements, 0f, @this.diagramRoot, BarKeys.StringTable.DisplacementFileName(), 1000f);
					@this.labelRoot = new GameObject(BarKeys.StringTable.MomentXSetName());
					@this.BuildValueField(this.contourLevels[5], this.triangleElements, 0f, @this.labelRoot, BarKeys.StringTable.MomentXFileName(), 10000f);
					@this.offsetX = this.contourLevels[5].Max() / 10000f;
					@this.offsetY = this.contourLevels[5].Min() / 10000f;
					@this.pylonRoot = new GameObject(BarKeys.StringTable.MomentYSetName());
					@this.BuildValueField(this.contourLevels[6], this.triangleElements, 0f, @this.pylonRoot, BarKeys.StringTable.MomentYFileName(), 10000f);
					@this.thirdOffsetX = this.contourLevels[6].Max() / 10000f;
					@this.cachedScale = this.contourLevels[6].Min() / 10000f;
				}
				// The four rebar value fields are always built, each into a temporary source
				// object. The rebar builders below read these sources, and they are destroyed once
				// export is done.
				GameObject lowerXSource = new GameObject(BarKeys.StringTable.LowerXRebarName());
				@this.BuildValueField(this.contourLevels[7], this.triangleElements, 0f, lowerXSource, BarKeys.StringTable.LowerXRebarFile(), 0.0001f);
				GameObject lowerYSource = new GameObject(BarKeys.StringTable.LowerYRebarName());
				@this.BuildValueField(this.contourLevels[8], this.triangleElements, 0f, lowerYSource, BarKeys.StringTable.LowerYRebarFile(), 0.0001f);
				GameObject upperXSource = new GameObject(BarKeys.StringTable.UpperXRebarName());
				@this.BuildValueField(this.contourLevels[9], this.triangleElements, 0f, upperXSource, BarKeys.StringTable.UpperXRebarFile(), 0.0001f);
				GameObject upperYSource = new GameObject(BarKeys.StringTable.UpperYRebarName());
				@this.BuildValueField(this.contourLevels[10], this.triangleElements, 0f, upperYSource, BarKeys.StringTable.UpperYRebarFile(), 0.0001f);
				this.fieldObject = new GameObject(BarKeys.StringTable.LowerXLayerName());
				this.legendObject = new GameObject(BarKeys.StringTable.LowerYLayerName());
				this.axisObject = new GameObject(BarKeys.StringTable.UpperXLayerName());
				this.labelObject = new GameObject(BarKeys.StringTable.UpperYLayerName());
				// The bar diameter comes from the dropdown divided by 1000; it offsets the Y
				// layers so they sit beside the X layers.
				float barDiameter = float.Parse(@this.DiamFona.options[@this.DiamFona.value].text) / 1000f;
				try
				{
					// Heights are the bottom face plus cover for lower X, one diameter higher for
					// lower Y, the top face minus cover for upper X, and one diameter lower for
					// upper Y. A centre of 3.1, thickness 0.2, cover 0.025 and diameter 0.012 give
					// 3.025, 3.037, 3.175 and 3.163. A failing layer is skipped without stopping
					// the others.
					@this.BuildRebarAlongX(lowerXSource, this.fieldObject, this.meshSize - this.elementSize / 2f + this.sizeX);
				}
				catch (Exception)
				{
				}
				try
				{
					@this.BuildRebarAlongY(lowerYSource, this.legendObject, this.meshSize - this.elementSize / 2f + this.sizeX + barDiameter);
				}
				catch (Exception)
				{
				}
				try
				{
					@this.BuildRebarAlongX(upperXSource, this.axisObject, this.meshSize + this.elementSize / 2f - this.sizeX);
				}
				catch (Exception)
				{
				}
				try
				{
					@this.BuildRebarAlongY(upperYSource, this.labelObject, this.meshSize + this.elementSize / 2f - this.sizeX - barDiameter);
				}
				catch (Exception)
				{
				}
				// Export runs after all four layers are built, using the current local time
				// formatted by the timestamp key. A new DxfExporter component is added on every
				// run.
				string timestamp = DateTime.Now.ToString(BarKeys.StringTable.TimestampFormat());
				@this.gameObject.AddComponent<DxfExporter>().ExportDxfLayers(timestamp);
				// The sources are destroyed only after export has read them.
				UnityEngine.Object.Destroy(lowerXSource);
				UnityEngine.Object.Destroy(lowerYSource);
				UnityEngine.Object.Destroy(upperXSource);
				UnityEngine.Object.Destroy(upperYSource);
				@this.LoadRangeSlider.SetProgress(0f, 0.95f);
				this.currentValue = new WaitForSeconds(1f);
				this.state = 14;
				return true;
			}
			case 14:
			{
				this.state = -1;
				// Clears selectedObject, then merges every child of the four layer objects into it
				// with zero offset.
				@this.ClearMeshTarget(@this.selectedObject);
				List<GameObject> rebarParts = new List<GameObject>();
				foreach (Transform part in this.fieldObject.transform)
				{
					rebarParts.Add(part.gameObject);
				}
				foreach (Transform part in this.legendObject.transform)
				{
					rebarParts.Add(part.gameObject);
				}
				foreach (Transform part in this.axisObject.transform)
				{
					rebarParts.Add(part.gameObject);
				}
				foreach (Transform part in this.labelObject.transform)
				{
					rebarParts.Add(part.gameObject);
				}
				@this.CombineElementMeshes(rebarParts, new UnityEngine.Vector3(0f, 0f, 0f), @this.selectedObject);
				this.currentValue = new WaitForSeconds(1f);
				this.state = 15;
				return true;
			}
			case 15:
			{
				this.state = -1;
				// The layer objects are destroyed only now, after stage 14 has merged their
				// children.
				UnityEngine.Object.Destroy(this.fieldObject);
				UnityEngine.Object.Destroy(this.legendObject);
				UnityEngine.Object.Destroy(this.axisObject);
				UnityEngine.Object.Destroy(this.labelObject);
				// With CreateDataSet off, ClearSolver runs here.
				if (!@this.CreateDataSet.isOn)
				{
					@this.ClearSolver();
				}
				@this.LoadRangeSlider.SetProgress(0f, 0.98f);
				this.currentValue = new WaitForSeconds(1f);
				this.state = 16;
				return true;
			}
			case 16:
			{
				this.state = -1;
				// Failures here are swallowed so that the final stage still runs and the progress
				// bar reaches 1.
				try
				{
					@this.DuplicateFloorLabels();
				}
				catch
				{
				}
				try
				{
					@this.RebuildSelectedRebar();
				}
				catch
				{
				}
				// Frees assets no longer referenced after the meshes and objects removed in
				// earlier stages.
				Resources.UnloadUnusedAssets();
				@this.LoadRangeSlider.SetProgress(0f, 1f);
				this.currentValue = new WaitForSeconds(0.1f);
				this.state = 17;
				return true;
			}
			case 17:
			{
				this.state = -1;
				DateTime finishTime = DateTime.UtcNow;
				// Total run time in whole seconds since the owner's lastUpdateTime, shown in
				// Timer. Hiding SolverFon and returning false ends the coroutine.
				int totalSeconds = (int)(finishTime - @this.lastUpdateTime).TotalSeconds;
				@this.Timer.text = totalSeconds.ToString();
				@this.SolverFon.SetActive(false);
				return false;
			}
			default:
				return false;
			}
		}
	}
}
