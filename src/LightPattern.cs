/*
 * Drives the lights of several LightGroup objects through a looping list of patterns, each run as
 * a coroutine that steps over light indices with a delay between steps. Start finds the largest
 * light count among the groups and, when autoplay is set, begins at the first program. PlayProgram
 * picks the coroutine for the current program's pattern type. Every coroutine reads that program's
 * TimeStep and NumCycles through m_programNum and, when done, calls NextProgram, which advances
 * the index and wraps to zero, so the programs repeat without end. Each step issues the same call
 * to every group at the same light index, so all groups show the pattern together.
 */
using System.Collections;
using UnityEngine;

public class LightPattern : MonoBehaviour
{
    //--------------------
    // Nested
    public enum LightPatternType
    {
        /// <summary>
        /// Each OnOff pattern turns every light off before it starts and keeps one step lit at a
        /// time. Each Toggle pattern and ToggleAll start from whatever state the previous program
        /// left. ToggleAlternate sets its own starting state.
        /// </summary>
        SequenceOnOff,
        SequenceToggle,
        HalfSequenceOnOff,
        HalfSequenceToggle,
        ReverseSequenceOnOff,
        ReverseSequenceToggle,
        ReverseHalfSequenceOnOff,
        ReverseHalfSequenceToggle,
        ToggleAll,
        ToggleAlternate,
    }

    //--------------------
    // Editor
    [SerializeField] LightPatternProgram[] m_programs;
    /// <summary>
    /// Every step applies to all groups at the same index; groups may differ in size, and the step
    /// range follows the largest of them.
    /// </summary>
    [SerializeField] LightGroup[] m_lightGroups;
    /// <summary>
    /// When false, nothing plays until Play is called from outside.
    /// </summary>
    [SerializeField] bool m_autoplay = true;

    //--------------------
    // Public API
    public void Play()
    { PlayImp(); }


    //--------------------
    // Unity API
    void Start()
    {
        // Computed here, before the autoplay below, so the first program already sees it; with
        // groups of 3 and 5 lights the patterns step over indices 0 to 4.
        m_numLights = 0;
        for (int i = 0; i < m_lightGroups.Length; ++i)
        {
            if (m_lightGroups[i].NumLights > m_numLights)
            { m_numLights = m_lightGroups[i].NumLights; }
        }

        if (m_autoplay)
        {
            Play();
        }
    }

    //--------------------
    
    void PlayImp()
    {
        // Always restarts the chain from the first program.
        m_programNum = 0;
        PlayProgram();
    }

    void NextProgram()
    {
        m_programNum++;
        // Wrapping back to zero makes the program list loop; with 3 programs the order is 0, 1, 2,
        // 0 and so on.
        if (m_programNum >= m_programs.Length)
        {
            m_programNum = 0;
        }

        PlayProgram();
    }

    void PlayProgram()
    {
        // Starts the coroutine for the current pattern; that coroutine keeps reading the program's
        // settings through m_programNum, which stays fixed until it calls NextProgram.
        switch (m_programs[m_programNum].PatternType)
        {
            case LightPatternType.SequenceOnOff:
            StartCoroutine( _SequenceOnOff() );
            break;

            case LightPatternType.SequenceToggle:
            StartCoroutine( _SequenceToggle() );
            break;

            case LightPatternType.HalfSequenceOnOff:
            StartCoroutine(_HalfSequenceOnOff());
            break;

            case LightPatternType.HalfSequenceToggle:
            StartCoroutine(_HalfSequenceToggle());
            break;

            case LightPatternType.ReverseSequenceOnOff:
            StartCoroutine(_ReverseSequenceOnOff());
            break;

            case LightPatternType.ReverseSequenceToggle:
            StartCoroutine(_ReverseSequenceToggle());
            break;

            case LightPatternType.ReverseHalfSequenceOnOff:
            StartCoroutine(_ReverseHalfSequenceOnOff());
            break;

            case LightPatternType.ReverseHalfSequenceToggle:
            StartCoroutine(_ReverseHalfSequenceToggle());
            break;

            case LightPatternType.ToggleAll:
            StartCoroutine(_ToggleAll());
            break;

            case LightPatternType.ToggleAlternate:
            StartCoroutine(_ToggleAlternate());
            break;
        }
    }

    /// <summary>
    /// Runs a single lit light from index 0 to the last, each lit for TimeStep seconds; one cycle
    /// is m_numLights steps, so 4 lights, 2 cycles and a 0.5 second step take 4 seconds.
    /// </summary>
    private IEnumerator _SequenceOnOff()
    {
        // OFF ALL LIGHTS
        for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
        {
            m_lightGroups[lightGroupNum].TurnOffAll();
        }

        for (int cycleNum = 0; cycleNum < m_programs[m_programNum].NumCycles; ++cycleNum)
        {
            for (int lightNum = 0; lightNum < m_numLights; ++lightNum)
            {
                // TURN LIGHT ON
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOnLight(lightNum);
                }

                // The light is switched off only after the wait, so exactly one index is lit
                // during each step.
                yield return new WaitForSeconds(m_programs[m_programNum].TimeStep);

                // TURN LIGHT OFF
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOffLight(lightNum);
                }
            }
        }

        // Chains to the next program once all cycles finish.
        NextProgram();
    }

    /// <summary>
    /// Flips each light in turn without clearing first, so from all off one cycle lights every
    /// light and the next cycle turns them off again in the same order.
    /// </summary>
    private IEnumerator _SequenceToggle()
    {
        for (int cycleNum = 0; cycleNum < m_programs[m_programNum].NumCycles; ++cycleNum)
        {
            for (int lightNum = 0; lightNum < m_numLights; ++lightNum)
            {
                // TOGGLE LIGHT 
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].ToggleLight(lightNum);
                }

                // Nothing is reset after the wait, so each step's flip persists.
                yield return new WaitForSeconds(m_programs[m_programNum].TimeStep);
            }
        }

        NextProgram();
    }

    /// <summary>
    /// Each cycle takes m_numLights / 2 steps, plus one for the middle light when the count is odd;
    /// 5 lights give pairs 0 and 4, 1 and 3, then light 2 alone.
    /// </summary>
    private IEnumerator _HalfSequenceOnOff()
    {
        // OFF ALL LIGHTS
        for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
        {
            m_lightGroups[lightGroupNum].TurnOffAll();
        }

        for (int cycleNum = 0; cycleNum < m_programs[m_programNum].NumCycles; ++cycleNum)
        {
            // Lights the pair lightNum and m_numLights - 1 - lightNum together, moving from both ends
            // inward. With 6 lights the pairs are 0 and 5, 1 and 4, 2 and 3.
            for (int lightNum = 0; lightNum < m_numLights / 2; ++lightNum)
            {
                // TURN LIGHT ON
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOnLight(lightNum);
                }

                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOnLight(m_numLights - 1 - lightNum);
                }

                // Both lights of the pair stay lit for the same step and are turned off together
                // afterwards.
                yield return new WaitForSeconds(m_programs[m_programNum].TimeStep);

                // TURN LIGHT OFF
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOffLight(lightNum);
                }

                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOffLight(m_numLights - 1 - lightNum);
                }
            }

            // With an odd count the middle step uses m_numLights / 2; with 5 lights that is
            // index 2.
            if (m_numLights % 2 != 0)
            {
                // Handle the odd light
                // TURN LIGHT ON
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOnLight(m_numLights / 2);
                }

                yield return new WaitForSeconds(m_programs[m_programNum].TimeStep);

                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOffLight(m_numLights / 2);
                }
            }
        }

        NextProgram();
    }

    /// <summary>
    /// Toggles the mirrored pairs and leaves them flipped, but the odd middle light is toggled
    /// twice around one wait, so it blinks for one step and ends as it started.
    /// </summary>
    private IEnumerator _HalfSequenceToggle()
    {
        for (int cycleNum = 0; cycleNum < m_programs[m_programNum].NumCycles; ++cycleNum)
        {
            for (int lightNum = 0; lightNum < m_numLights / 2; ++lightNum)
            {
                // TOGGLE LIGHT 
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].ToggleLight(lightNum);
                }

                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].ToggleLight(m_numLights - 1 - lightNum);
                }

                yield return new WaitForSeconds(m_programs[m_programNum].TimeStep);
            }

            // The middle index m_numLights / 2 belongs to no pair, so it gets its own step.
            if (m_numLights % 2 != 0)
            {
                // Handle the odd light
                // TOGGLE LIGHT 
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].ToggleLight(m_numLights / 2);
                }

                yield return new WaitForSeconds(m_programs[m_programNum].TimeStep);

                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].ToggleLight(m_numLights/2);
                }
            }
        }

        NextProgram();
    }

    /// <summary>
    /// Same as the forward OnOff sequence but runs from the last index down to 0.
    /// </summary>
    private IEnumerator _ReverseSequenceOnOff()
    {
        // OFF ALL LIGHTS
        for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
        {
            m_lightGroups[lightGroupNum].TurnOffAll();
        }

        for (int cycleNum = 0; cycleNum < m_programs[m_programNum].NumCycles; ++cycleNum)
        {
            for (int lightNum = m_numLights-1; lightNum >= 0; --lightNum)
            {
                // TURN LIGHT ON
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOnLight(lightNum);
                }

                yield return new WaitForSeconds(m_programs[m_programNum].TimeStep);

                // TURN LIGHT OFF
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOffLight(lightNum);
                }
            }
        }

        NextProgram();
    }

    /// <summary>
    /// Mirror of the forward toggle sequence, flipping from the last index down to 0.
    /// </summary>
    private IEnumerator _ReverseSequenceToggle()
    {
        for (int cycleNum = 0; cycleNum < m_programs[m_programNum].NumCycles; ++cycleNum)
        {
            for (int lightNum = m_numLights-1; lightNum >= 0; --lightNum)
            {
                // TOGGLE LIGHT 
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].ToggleLight(lightNum);
                }

                yield return new WaitForSeconds(m_programs[m_programNum].TimeStep);
            }
        }

        NextProgram();
    }

    /// <summary>
    /// Runs the half sequence in reverse: the odd middle light comes first, then the pairs move
    /// outward; 5 lights give 2, then 1 and 3, then 0 and 4.
    /// </summary>
    private IEnumerator _ReverseHalfSequenceOnOff()
    {
        // OFF ALL LIGHTS
        for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
        {
            m_lightGroups[lightGroupNum].TurnOffAll();
        }

        for (int cycleNum = 0; cycleNum < m_programs[m_programNum].NumCycles; ++cycleNum)
        {
            if (m_numLights % 2 != 0)
            {
                // Handle the odd light
                // TURN LIGHT ON
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOnLight(m_numLights / 2);
                }

                yield return new WaitForSeconds(m_programs[m_programNum].TimeStep);

                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOffLight(m_numLights / 2);
                }
            }

            // Starts at (m_numLights / 2) - 1, the pair nearest the centre, and works outward.
            // With 6 lights the pairs are 2 and 3, 1 and 4, 0 and 5.
            for (int lightNum = (m_numLights / 2) - 1; lightNum >= 0; --lightNum)
            {
                // TURN LIGHT ON
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOnLight(lightNum);
                }

                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOnLight(m_numLights - 1 - lightNum);
                }

                yield return new WaitForSeconds(m_programs[m_programNum].TimeStep);

                // TURN LIGHT OFF
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOffLight(lightNum);
                }

                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOffLight(m_numLights - 1 - lightNum);
                }
            }
        }

        NextProgram();
    }

    /// <summary>
    /// Half toggle in reverse order: the odd middle light blinks first and is restored, then the
    /// pairs from the centre outward are flipped and left flipped.
    /// </summary>
    private IEnumerator _ReverseHalfSequenceToggle()
    {
        for (int cycleNum = 0; cycleNum < m_programs[m_programNum].NumCycles; ++cycleNum)
        {
            if (m_numLights % 2 != 0)
            {
                // Handle the odd light
                // TOGGLE LIGHT 
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].ToggleLight(m_numLights / 2);
                }

                yield return new WaitForSeconds(m_programs[m_programNum].TimeStep);

                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].ToggleLight(m_numLights / 2);
                }
            }

            for (int lightNum = (m_numLights / 2) - 1; lightNum >= 0; --lightNum)
            {
                // TOGGLE LIGHT 
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].ToggleLight(lightNum);
                }

                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].ToggleLight(m_numLights - 1 - lightNum);
                }

                yield return new WaitForSeconds(m_programs[m_programNum].TimeStep);
            }
        }

        NextProgram();
    }

    /// <summary>
    /// Flips all groups together once per cycle, with no per-light steps; each cycle is one call
    /// per group plus one wait, so 4 cycles at 0.25 seconds last 1 second.
    /// </summary>
    private IEnumerator _ToggleAll()
    {
        for (int cycleNum = 0; cycleNum < m_programs[m_programNum].NumCycles; ++cycleNum)
        {
            // TOGGLE LIGHT 
            for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
            {
                m_lightGroups[lightGroupNum].ToggleAll();
            }

            yield return new WaitForSeconds(m_programs[m_programNum].TimeStep);
        }

        NextProgram();
    }

    private IEnumerator _ToggleAlternate()
    {
        // Sets the start state without waiting: even indices on and odd indices off, so 4 lights
        // give on, off, on, off.
        for (int lightNum = 0; lightNum < m_numLights; ++lightNum)
        {
            if (lightNum % 2 == 0)
            {
                // TURN LIGHT ON
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOnLight(lightNum);
                }
            }
            else
            {
                // TURN LIGHT OFF
                for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
                {
                    m_lightGroups[lightGroupNum].TurnOffLight(lightNum);
                }
            }
        }

        // Each cycle then calls ToggleAll on every group and waits one TimeStep.
        for (int cycleNum = 0; cycleNum < m_programs[m_programNum].NumCycles; ++cycleNum)
        {
            // TOGGLE LIGHT 
            for (int lightGroupNum = 0; lightGroupNum < m_lightGroups.Length; ++lightGroupNum)
            {
                m_lightGroups[lightGroupNum].ToggleAll();
            }

            yield return new WaitForSeconds(m_programs[m_programNum].TimeStep);
        }

        NextProgram();
    }

    //--------------------
    // Data
    int m_programNum;
    /// <summary>
    /// Largest NumLights among the groups, set in Start; every per-light loop runs up to it.
    /// </summary>
    int m_numLights;

}
