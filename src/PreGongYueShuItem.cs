/*
 * Floating label that shows a divisor as "÷n" in green. A coroutine moves it up 100 local units at
 * 100 units per second, about one second, and then destroys its own GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PreGongYueShuItem : MonoBehaviour {

    public Text numberText;

    private void Start() {
    }

    private void Update() {
    }

    /// <summary>
    /// 显示公约数
    /// </summary>
    public void ShowGongYueShu(int gongYueShu) {
        numberText.text = "÷" + gongYueShu;
        numberText.color = Color.green;
        StartCoroutine(ShowGongYueShuIe());
    }
    IEnumerator ShowGongYueShuIe() {
        Vector3 targetPosition = numberText.transform.localPosition + new Vector3(0, 100f, 0);
        float moveSpeed = 100f;
        // MoveTowards returns the target exactly once the target is within one step, so this loop
        // ends.
        while (numberText.transform.localPosition != targetPosition) {
            yield return new WaitForEndOfFrame();

            numberText.transform.localPosition = Vector3.MoveTowards(numberText.transform.localPosition, targetPosition, moveSpeed * Time.deltaTime);
        }
        Destroy(gameObject);
    }
}
