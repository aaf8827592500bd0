using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// The popup of one thrown fish: its sprite and its earnings, black by day and white by night.
/// </summary>
public class AFishEarn : MonoBehaviour
{
    public SpriteRenderer fishSprite;
    public TextMeshPro earnText;

    public void Init(Sprite sprite, string text, bool daylight)
    {
        fishSprite.sprite = sprite;
        earnText.text = text;
        earnText.color = daylight ? Color.black : Color.white;
    }

    public Tween DOFade(float alpha, float duration)
    {
        return DOTween.Sequence().Append(fishSprite.DOFade(alpha, duration)).Join(earnText.DOFade(alpha, duration));
    }
}
