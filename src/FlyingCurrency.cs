/*
 * Plays a short effect of currency icons flying between a currency holder and a target, then
 * removes itself. Show creates a copy of the FlyingCurrency prefab from Resources and passes it to
 * InternalShow. InternalShow works out the start and end points, sets the icon sprite, locks input
 * and starts two coroutines. animate moves the icons over many frames, then unlocks input and
 * destroys the object, while soundRoutine repeats a sound until OnDestroy stops it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FlyingCurrency : MonoBehaviour
{
    // vars

    static int s_FlyingCount = 0;

    [SerializeField]
    List<Transform> m_currencyTransforms = new List<Transform>();

    [SerializeField]
    List<SpriteRenderer> m_currencySprites = new List<SpriteRenderer>();

    [SerializeField]
    TinyDictionary.StringSprite m_sprites = new TinyDictionary.StringSprite();

    int m_amount;

    Vector3 m_startPos = Vector3.zero;
    Vector3 m_endPos = Vector3.zero;
    string m_currency = string.Empty;

    /// <summary>
    /// True while this instance holds its input lock. Both release points check and clear it, so
    /// InputUnlock runs once even though the Destroy at the end of animate also leads to OnDestroy.
    /// </summary>
    bool m_flyingCounted;

    /// <summary>
    /// One random swing value per entry of m_currencyTransforms, indexed the same way, so each icon
    /// keeps its own arc for the whole flight.
    /// </summary>
    List<float> m_swings = new List<float>();

    Coroutine m_soundRoutine;

    // functions

    public static void Show(string currency, int amount, bool spend, GameObject currencyHolder, GameObject target, bool convertForHolder = false)
    {
        // Without both objects no effect is created and nothing is locked.
        if(currencyHolder == null || target == null)
        {
            return;
        }

        GameObject go = Instantiate(Resources.Load<GameObject>("FlyingCurrency"));
        if(go != null)
        {
            FlyingCurrency fc = go.GetComponent<FlyingCurrency>();
            fc.InternalShow(currency, amount, spend, currencyHolder, target, convertForHolder);
        }
    }

    private void InternalShow(string currency, int amount, bool spend, GameObject currencyHolder, GameObject target, bool convertForHolder)
    {
        Camera cameraA = Utils.GetCameraForLayer(currencyHolder.layer, target.layer);
        Camera cameraB = Utils.GetCameraForLayer(target.layer, currencyHolder.layer);

        m_currency = currency;
        Vector3 convertedPos;

        // Both points end up in one camera's world space: normally the target is mapped through
        // the viewport into the holder's space, and with convertForHolder the holder is mapped
        // into the target's space. spend sets the direction: spending flies from holder to target,
        // earning flies from target to holder.
        if(!convertForHolder)
        {
            convertedPos = cameraA.ViewportToWorldPoint(cameraB.WorldToViewportPoint(target.transform.position));
            if(spend)
            {
                m_startPos = currencyHolder.transform.position;
                m_endPos = convertedPos;
            }
            else
            {
                m_startPos = convertedPos;
                m_endPos = currencyHolder.transform.position;
            }
        }
        else
        {
            convertedPos = cameraB.ViewportToWorldPoint(cameraA.WorldToViewportPoint(currencyHolder.transform.position));
            if(spend)
            {
                m_endPos = target.transform.position;
                m_startPos = convertedPos;
            }
            else
            {
                m_endPos = convertedPos;
                m_startPos = target.transform.position;
            }
        }

        // Negative amounts give as many icons as positive ones; direction comes only from spend.
        m_amount = Mathf.Abs(amount);

        Sprite sprite = null;

        sprite = m_sprites[currency];
        for(int iii = 0; iii < m_currencySprites.Count; ++iii)
        {
            m_currencySprites[iii].sprite = sprite;
            // The sorting layer follows the side whose world space the points were mapped into.
            if(convertForHolder)
            {
                m_currencySprites[iii].sortingLayerID = target.layer;
            }
            else
            {
                m_currencySprites[iii].sortingLayerID = currencyHolder.layer;
            }
        }

        m_swings.Clear();
        // Every icon starts hidden; animate switches on only as many as the amount needs.
        for(int iii = 0; iii < m_currencyTransforms.Count; ++iii)
        {
            m_currencyTransforms[iii].gameObject.SetActive(false);
            m_swings.Add(RandomController.GetFloat(0.2f, -0.2f));
        }

        // The flag stops a second call on the same instance from taking a second lock.
        if(!m_flyingCounted)
        {
            GameSystem.InputLock();
            ++s_FlyingCount;
            m_flyingCounted = true;
        }

        StartCoroutine(animate());

        m_soundRoutine = StartCoroutine(soundRoutine());
    }

    IEnumerator soundRoutine()
    {
        // One WaitForSeconds is reused, so the sound repeats every 0.3 seconds; only the currency
        // id "ca" has a sound, and the others just wait. The loop never ends by itself and is
        // stopped in OnDestroy.
        WaitForSeconds wfs = new WaitForSeconds(0.3f);
        while(true)
        {
            switch(m_currency)
            {
                case "ca": SoundController.PlayEffect("Money Flying", 0.5f, 0f, 1f); break;
            }

            yield return wfs;
        }
    }

    IEnumerator animate()
    {
        // All timing runs on doubled time, so one unit here is half a second.
        float start = Time.time * 2.0f;
        int count = (int) Mathf.Clamp(m_amount, 1, 32);
        // Stagger between successive icons: with 9 transforms each icon starts 1/8 unit after the
        // previous one, so the last launches one unit after the first.
        float countTime = 1.0f / (m_currencyTransforms.Count - 1);
        // Flight length in units, from 1 to 5. Example: amount 8 gives 8 × 0.125 + 1 = 2 units
        // (one second); amount 32 or more gives the cap of 5 units.
        float length = Mathf.Clamp(m_amount * 0.125f, 0, 4) + 1;

        int spriteIterator = 0;
        int tempIterator = 0;
        float spriteTrigger = start;
        float tempPercent = 0;

        for(int iii = 0; iii < Mathf.Min(count, m_currencyTransforms.Count); ++iii)
        {
            m_currencyTransforms[iii].gameObject.SetActive(true);
        }

        // Each outer pass runs frames for a window of countTime × 8 units, then shifts
        // spriteIterator by one. length is only tested between windows, so the last window can run
        // past length; the end phase below holds icons at 1 meanwhile.
        while(Time.time * 2.0f - start < length)
        {
            while(Time.time * 2.0f - spriteTrigger < countTime * 8.0f)
            {
                for(int iii = 0; iii < Mathf.Min(count, m_currencyTransforms.Count); ++iii)
                {
                    // Rotates which transform plays slot iii by spriteIterator, wrapping over the
                    // visible icons, so icons trade places in the stream each window.
                    tempIterator = (int) Mathf.Repeat(iii - spriteIterator, Mathf.Min(count, m_currencyTransforms.Count));
                    tempPercent = Time.time * 2.0f - start;

                    // Three phases: in the first unit icons launch one after another; between 1
                    // and length − 1 each icon loops from start to end repeatedly; in the last
                    // unit each makes a final pass and stops at 1. For length 2 or less the end
                    // formula equals the start one, so each icon flies once.
                    if(tempPercent <= 1.0f)
                    {
                        tempPercent = Mathf.Clamp01(tempPercent - iii * countTime);
                    }
                    else if(tempPercent >= length - 1.0f)
                    {
                        tempPercent = Mathf.Clamp01(tempPercent - iii * countTime - (length - 2.0f));
                    }
                    else
                    {
                        tempPercent = Mathf.Repeat(tempPercent - iii * countTime, 1.0f);
                    }
                    
                    m_currencyTransforms[tempIterator].position = Utils.SwingV3(m_startPos, m_endPos, m_swings[tempIterator], Utils.Smooth01(tempPercent));
                    // Scale is 0.5 at both ends of the path and 1 at the midpoint (tempPercent
                    // 0.5).
                    m_currencyTransforms[tempIterator].localScale = Vector3.Lerp(Vector3.one * 0.5f, Vector3.one, 1.0f - Mathf.Abs(tempPercent * 2.0f - 1.0f));
                }

                yield return null;
            }

            spriteTrigger = Time.time * 2.0f;
            ++spriteIterator;
        }

        for(int iii = 0; iii < m_currencyTransforms.Count; ++iii)
        {
            m_currencyTransforms[iii].gameObject.SetActive(false);
        }

        if(m_flyingCounted)
        {
            m_flyingCounted = false;
            --s_FlyingCount;
            GameSystem.InputUnlock();
        }

        // Destroying the object runs OnDestroy, which stops soundRoutine; the lock is already
        // released here, so it is not released twice.
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        if(m_soundRoutine != null)
        {
            StopCoroutine(m_soundRoutine);
        }
        // Covers destruction before animate reaches its end, so the input lock is still released.
        if(m_flyingCounted)
        {
            m_flyingCounted = false;
            --s_FlyingCount;
            GameSystem.InputUnlock();
        }
    }
}
