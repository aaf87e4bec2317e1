/*
 * Lets the user mark a wall segment with two clicks on the ground plane while OsiPanel is active
 * and OsiOnOff is on. Start creates the points list, and Update calls HandleWallPlacement every
 * frame. While one point is stored, a short-lived preview cube and a length readout follow the
 * cursor. A second point builds the final cube, a coordinate marker and two labels under Osi, then
 * turns the toggle off and clears the list. The three toggle methods flip OsiOnOff, which gates
 * the whole placement step.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WallDrawer: MonoBehaviour
{//鼠标捕获

	public Material lineMat;
	private List<Vector3> points;

	// OSI墙标记功能板 GameObject
	public GameObject OsiPanel;
	// OSI墙标记线段复选框按钮
	public Toggle OsiOnOff;
	public Material WallMat;
	public Material WallMatTime;

	public TMP_Dropdown DDh;


	// OSI命名输入框
	public TMP_InputField arg1;

	//OSI原点位置父物体
	public GameObject Osi;

	public GameObject UItext;//输出距离 提示文本
	public void HandleWallPlacement()//鼠标墙体标记方法启用
	{
		if (OsiPanel.activeInHierarchy&&OsiOnOff.isOn)
		{
			//定义平面 xz平面
			Plane xzPlane = new Plane(Vector3.up, 0);
			//规定一个距离值用于生成射线
			float distance;
			//生成射线 射线镜头屏幕坐标方向射出--

			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

			// The option text is read as millimetres and converted to metres, e.g. "2400" gives
			// 2.4; float.Parse throws if the text is not a number.
			float selectWallH = float.Parse(DDh.options[DDh.value].text.Trim()) / 1000;//墙体高度
			float OsiW = 0.01f;//墙体宽度
			float OsiH = 0.01f;//墙体厚度
			// Clicks over UI elements are ignored. This block runs before the branches below, so
			// on the frame of the second click the count reaches 2 and the wall is finished in
			// that same frame.
			if (Input.GetMouseButtonDown(0) && (EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject()))
			{
				if (xzPlane.Raycast(ray, out distance))
				{
					// 获取交点坐标
					Vector3 point = ray.GetPoint(distance);
					points.Add(new Vector3(point.x, selectWallH, point.z));

				}

			}
			if (xzPlane.Raycast(ray, out distance))
			{
				// 获取交点坐标
				ray.GetPoint(distance);
				if (points.Count == 1)//1个点位
				{
					//获取第一个点坐标位置
					Vector3 startPoint = points[0];
					// The plane lies at y = 0, so the end point's y becomes selectWallH, matching
					// the stored first point and keeping the segment level.
					Vector3 endPoint = new Vector3(ray.GetPoint(distance).x, ray.GetPoint(distance).y + selectWallH, ray.GetPoint(distance).z);
					float distance12 = Vector3.Distance(startPoint, endPoint);//两点间距离
					Vector3 middle = Vector3.Lerp(startPoint, endPoint, 0.5f);//两点间中点坐标

                    // Length is shown in millimetres, truncated toward zero, e.g. 1.2345 becomes
                    // 1234.
                    UItext.GetComponent<TextMeshProUGUI>().text = ((int)(distance12 * 1000)).ToString();

                    UItext.transform.position = Input.mousePosition;



                    //生成墙体
                    GameObject OsiWall = GameObject.CreatePrimitive(PrimitiveType.Cube);
					OsiWall.name = BarKeys.StringTable.dvn();
					OsiWall.transform.position = new Vector3(middle.x, selectWallH + OsiH / 2, middle.z);
					OsiWall.transform.localScale = new Vector3(distance12, OsiH, OsiW);
					//墙体添加投影材质
					OsiWall.GetComponent<Renderer>().material = WallMatTime;
					//墙体关闭物体投影
					OsiWall.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
					OsiWall.layer = 9;
					//墙体添加原点

					Vector3 direction = endPoint - startPoint;//获取原点向量

					//坐标系转换(墙宽度方向 转换成墙体自身方向)
					Vector3 _fromTo = Quaternion.FromToRotation(Vector3.left, direction).eulerAngles;
					// FromToRotation turns the cube's local -X axis onto the segment direction, so
					// its scaled length axis runs between the two points.
					OsiWall.transform.rotation = Quaternion.Euler(new Vector3(_fromTo.x, _fromTo.y, _fromTo.z));
					//寿命计算 渲染内存清理
					Destroy(OsiWall, 0.03f);
				}
				if (points.Count == 2)//2个点位 标记结束
				{
					//关闭提示文本
					UItext.GetComponent<TextMeshProUGUI>().text = BarKeys.StringTable.hh();
					// 获取2个点坐标位置
					Vector3 firstPoint = points[0];
					Vector3 secondPoint = new Vector3(ray.GetPoint(distance).x, ray.GetPoint(distance).y + selectWallH, ray.GetPoint(distance).z);
					float distance23 = Vector3.Distance(firstPoint, secondPoint);//两点间距离
					Vector3 middle23 = Vector3.Lerp(firstPoint, secondPoint, 0.5f);//两点间中点坐标
																				   //生成墙体
					GameObject OsiWall2 = GameObject.CreatePrimitive(PrimitiveType.Cube);
					OsiWall2.name = BarKeys.StringTable.dvn();
					OsiWall2.transform.position = new Vector3(middle23.x, selectWallH + OsiH / 2, middle23.z);
					// The finished wall is one unit shorter than the distance between the points,
					// e.g. 5 gives 4, and stays centred on the midpoint.
					OsiWall2.transform.localScale = new Vector3(distance23 - 1, OsiH, OsiW);//长度缩进
																							//设置墙体材质
					OsiWall2.GetComponent<Renderer>().material = WallMat;
					//墙体关闭物体投影
					OsiWall2.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
					OsiWall2.layer = 9;
					//墙体添加原点

					Vector3 direction = secondPoint - firstPoint;
					//坐标系转换
					Vector3 _fromTo = Quaternion.FromToRotation(Vector3.left, direction).eulerAngles;

					OsiWall2.transform.rotation = Quaternion.Euler(new Vector3(_fromTo.x, _fromTo.y, _fromTo.z));
					//墙体记录原点
					GameObject Osin = new GameObject();
					Osin.transform.parent = Osi.transform;
					// The marker's name stores the start and end coordinates as six numbers joined
					// by the table separator, with the end y written as the ray height plus
					// selectWallH.
					Osin.name = (points[0].x).ToString() + BarKeys.StringTable.qr() + (points[0].y).ToString() + BarKeys.StringTable.qr() + (points[0].z).ToString() + BarKeys.StringTable.qr() + (ray.GetPoint(distance).x).ToString() + BarKeys.StringTable.qr() + (ray.GetPoint(distance).y + selectWallH) + BarKeys.StringTable.qr() + (ray.GetPoint(distance).z).ToString();
					OsiWall2.transform.parent = Osi.transform;

					//生成墙体编号生成
					string wallnumName = arg1.text.Trim();
					Vector3 textPos = Vector3.Lerp(firstPoint, secondPoint, 1f);//终点位置
					// Lerp with t = 1 and t = 0 gives the end and start points, so the same name
					// label is placed at both ends, each shifted by -0.36 along z.
					CreateWallLabel(BarKeys.StringTable.dvo(), wallnumName, textPos, 0.06f, new Color(0f, 0f, 0f), -0.36f, 0f).transform.parent = Osi.transform;
					Vector3 textPos2 = Vector3.Lerp(firstPoint, secondPoint, 0);//起点位置
					CreateWallLabel(BarKeys.StringTable.dvo(), wallnumName, textPos2, 0.06f, new Color(0f, 0f, 0f), -0.36f, 0f).transform.parent = Osi.transform;
					//关闭 NG 按钮复选框
					OsiOnOff.isOn = false;
					//清空列表容器
					points.Clear();
					//自动释放 无用资产
					Resources.UnloadUnusedAssets();

				}
			}

			// 检测是否按下指定按键
			if (Input.GetKey(KeyCode.Return))//按键	Return
			{
				//关闭提示文本
				UItext.GetComponent<TextMeshProUGUI>().text = BarKeys.StringTable.hh();
				//关闭 NG 按钮按钮复选框
				OsiOnOff.isOn = false;
				//清空列表容器
				points.Clear();
				//自动释放 无用资产
				Resources.UnloadUnusedAssets();

			}
		}
	}
	// 清除已经绘制的线段

	public void ResetFrameBuffer()
	{
		// Clears both depth and colour of the current render target to transparent;
		// ClearFrameBuffer does the same.
		GL.Clear(true, true, UnityEngine.Color.clear);
	}

	public void ClearFrameBuffer()
	{
		GL.Clear(true, true, UnityEngine.Color.clear);
	}
	private void Update()
	{
		HandleWallPlacement();
	}
	private void OnDrawGizmos()
	{
		DrawGuideLine();//绘制线框组件方法
	}


	/// <summary>
	/// On is 1 when the toggle is on and 2 when it is off, so exactly one branch runs and the
	/// toggle is inverted; OnEditWall and ToggleOsiState repeat this logic.
	/// </summary>
	public void ToggleOsiSwitch()
	{
		// NG 按钮按钮
		int On = 0;
		//开关变量判断
		if (OsiOnOff.isOn)
		{
			On = 1;
		}

		if (!OsiOnOff.isOn)
		{
			On = 2;
		}
		if (On == 1)
		{
			OsiOnOff.isOn = false;
		}
		if (On == 2)
		{
			OsiOnOff.isOn = true;

		}
	}
	void Start()
	{
		points = new List<Vector3>();
		//关闭提示文本
		UItext.GetComponent<TextMeshProUGUI>().text = BarKeys.StringTable.hh();
	}

	public void OnEditWall()
	{
		// NG 按钮按钮
		int On = 0;
		//开关变量判断
		if (OsiOnOff.isOn)
		{
			On = 1;
		}

		if (!OsiOnOff.isOn)
		{
			On = 2;
		}
		if (On == 1)
		{
			OsiOnOff.isOn = false;
		}
		if (On == 2)
		{
			OsiOnOff.isOn = true;

		}
	}

	public void ToggleOsiState() {
		// NG 按钮按钮
		int On = 0;
		//开关变量判断
		if (OsiOnOff.isOn)
		{
			On = 1;
		}

		if (!OsiOnOff.isOn)
		{
			On = 2;
		}
		if (On == 1)
		{
			OsiOnOff.isOn = false;
		}
		if (On == 2)
		{
			OsiOnOff.isOn = true;

		}
	}

	public void DrawGuideLine()
	{

		GL.Begin(GL.LINES);
		lineMat.SetPass(0);
		GL.Color(lineMat.color);

		// Draws one fixed segment from the origin to (10, 0, 4) in immediate mode each time gizmos
		// are drawn.
		GL.Vertex3(0f, 0f, 0f);
		GL.Vertex3(10f, 0f, 4f);


		GL.End();


	}

	public GameObject CreateWallLabel(string name, string msg, Vector3 location, float size, Color color, float y1, float z1)
	{
		GameObject text = new GameObject(name);
		text.transform.localScale = new Vector3(size, size, size);
		// An X angle of 90 lays the text flat on the xz plane, and z1 is used as the Y angle; on
		// the next line y1 is added to z, so the label keeps the point's height.
		text.transform.eulerAngles = new Vector3(90, z1, 0);//解决无法显示背面的问题
		text.transform.position = new Vector3(location.x, location.y, location.z + y1);//精确描绘点的位置

		text.AddComponent<TextMesh>();
		text.GetComponent<TextMesh>().fontSize = 100;
		text.GetComponent<TextMesh>().anchor = TextAnchor.MiddleCenter;
		text.GetComponent<TextMesh>().color = color;
		text.GetComponent<TextMesh>().text = msg.ToString();
		text.GetComponent<TextMesh>().fontStyle = FontStyle.Bold;
		return text;
	}
}
