/*
 * Stamps a randomly chosen fake cell onto this object's sprite texture at a random spot. The
 * matching cell from fakeCell80Arr goes onto the tempFake child's sprite at four times those
 * coordinates. shopIndex limits which cells may be chosen, and SetFake does the pixel copy.
 */
using UnityEngine;

public class FakeGenerate : MonoBehaviour
{
    public Texture2D[] fakeCellArr;
    public Texture2D[] fakeCell80Arr;
    private Texture2D texture;

    int startX;
    int startY;
    public void SetFakeTexture(int shopIndex)
    {
        int fakeCellIndex;
        if(shopIndex <= 1)
        {
            fakeCellIndex = 0;
        }
        else if(shopIndex <= 3)
        {
            // The integer form of Random.Range excludes its upper bound, so this picks cell 0 or
            // 1.
            fakeCellIndex = Random.Range(0, 2);
        }
        else
        {
            fakeCellIndex = Random.Range(0, fakeCellArr.Length);
        }

        Texture2D fakeCell = fakeCellArr[fakeCellIndex];
        Texture2D fakeCell80 = fakeCell80Arr[fakeCellIndex];

        texture = GetComponent<SpriteRenderer>().sprite.texture;
        
        // The start is picked so the whole cell fits inside the texture.
        startX = Random.Range(0, texture.width - fakeCell.width);
        startY = Random.Range(0, texture.height - fakeCell.height);
        
        Texture2D newTexture = SetFake(texture, fakeCell);
        newTexture.Apply();

        // The new sprite is pivoted at its bottom-left corner, while the tempFake sprite below is
        // centred.
        GetComponent<SpriteRenderer>().sprite = Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height), Vector2.zero);

        Texture2D temp = transform.Find("tempFake").GetComponent<SpriteRenderer>().sprite.texture;
        // Example: a start of (10, 25) on the small texture becomes (40, 100) on tempFake.
        startX *= 4;
        startY *= 4;
        Texture2D temp2 = SetFake(temp, fakeCell80);
        temp2.Apply();
        transform.Find("tempFake").GetComponent<SpriteRenderer>().sprite =
        Sprite.Create(temp2, new Rect(0, 0, temp2.width, temp2.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Reads the startX and startY fields, so they must be set before the call. The source texture
    /// is copied pixel by pixel into a new texture of the same size.
    /// </summary>
    private Texture2D SetFake(Texture2D initTexture, Texture2D fakeTexture)
    {
        Texture2D newT = new Texture2D(initTexture.width, initTexture.height);
        
        for (int i = 0; i < newT.width; i++)
        {
            for (int j = 0; j < newT.height; j++)
            {
                newT.SetPixel(i, j, initTexture.GetPixel(i, j));
            }
        }

        for (int i = 0; i < fakeTexture.width; i++)
        {
            for (int j = 0; j < fakeTexture.height; j++)
            {
                var pixel = fakeTexture.GetPixel(i, j);
                // Cell pixels with alpha at or below 0.5 are skipped; the rest replace the
                // underlying pixel with no blending.
                if (pixel.a > 0.5f)
                {
                    newT.SetPixel(i + startX, j + startY, pixel);
                }
            }
        }

        return newT;
    }
}
