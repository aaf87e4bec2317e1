/*
 * Moves an orthographic camera from touch input: one finger pans, two fingers pan, twist and
 * pinch-zoom at once. Each frame compares the touches with the stored positions, offset and
 * distance, and when the finger count changes it only records them and returns, so the camera
 * doesn't jump.
 */
using UnityEngine;

public class TouchCameraController : MonoBehaviour
{
    //使用数组保存需要的多点触控信息
    private Vector2?[] lastPositions = new Vector2?[2];

    //上一次两触点之间的向量
    private Vector2 lastOffset;

    //上一次两触点之间的距离
    private float lastDistance;

    //移动速度
    public float moveSpeed = 1;

    //每帧更新的方法
    void Update()
    {
        //没有触屏时重置信息
        if (Input.touchCount == 0)
        {
            lastPositions[0] = null;
            lastPositions[1] = null;
            return;
        }

        //单点触屏移动
        if (Input.touchCount == 1)
        {
            //发生第二触屏时重置信息
            if (lastPositions[0] == null || lastPositions[1] != null)
            {
                // Runs on the first one-finger frame and when going from two fingers to one.
                lastPositions[0] = Input.GetTouch(0).position;
                lastPositions[1] = null;
                return;
            }
            // The pixel change is scaled by orthographicSize over pixel height to get a world
            // move, and it is inverted so the view follows the finger.
            var touch = Input.GetTouch(0);
            Vector2 pos = touch.position;
            //算出移动的方向
            var panVector = ((Vector2)lastPositions[0] - pos) * GetComponent<Camera>().orthographicSize //乘相机距离改为绝对距离
                                / GetComponent<Camera>().pixelHeight * moveSpeed;
            //记录这次触屏信息
            lastPositions[0] = pos;
            //移动相机
            transform.position = transform.position + transform.TransformDirection(panVector);
            return;
        }


        //第一次发生双触屏事件时，返回
        if (lastPositions[1] == null)
        {
            // Three or more touches also land here, and only touches 0 and 1 are used.
            lastPositions[0] = Input.GetTouch(0).position;
            lastPositions[1] = Input.GetTouch(1).position;
            lastOffset = (lastPositions[0] - lastPositions[1]).Value;
            lastDistance = lastOffset.magnitude;
            return;
        }

        //算出屏幕分辨率
        var pixelPos = new Vector2(GetComponent<Camera>().pixelWidth, GetComponent<Camera>().pixelHeight);

        //多点触屏信息
        var pos2 = new Vector2[2];
        pos2[0] = Input.GetTouch(0).position;
        pos2[1] = Input.GetTouch(1).position;

        //算出这两个触点之间的向量和距离
        var temp = pos2[0] - pos2[1];
        // Cross product over both lengths gives the sine of the twist, which is clamped for Asin
        // and turned into degrees about z.
        var d1 = temp.magnitude;

        //移动相机位置
        var transVector = ((Vector2)(lastPositions[0] + lastPositions[1]) - pixelPos) * GetComponent<Camera>().orthographicSize
                    / pixelPos.y;
        // Sum minus screen size is twice the midpoint's offset from centre.
        transform.position = transform.position + transform.TransformDirection(transVector);

        //旋转摄像头
        transform.localRotation = transform.localRotation * Quaternion.Euler(new Vector3(0, 0, Mathf.Asin(Mathf.Clamp((lastOffset.y * temp.x - lastOffset.x * temp.y) / lastDistance / d1, -1, 1)) / (float)(Mathf.PI * 2) * 360));

        //改变相机倍数
        GetComponent<Camera>().orthographicSize = GetComponent<Camera>().orthographicSize * (lastDistance / d1);
        // Fingers spreading from 100 to 200 pixels halve orthographicSize, then the new midpoint
        // is taken off at the new size.
        transform.position = transform.position - transform.TransformDirection((pos2[0] + pos2[1] - pixelPos) * GetComponent<Camera>().orthographicSize / pixelPos.y);

        //记录这两次触屏信息
        lastPositions[0] = pos2[0];
        lastPositions[1] = pos2[1];
        lastOffset = temp;
        lastDistance = d1;
    }
}
