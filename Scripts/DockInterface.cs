using UnityEngine;
using System.Runtime.InteropServices;

[RequireComponent (typeof (AudioSource))]

public class DockInterface : MonoBehaviour
{
    /// <summary>
    /// 88200 samples is two seconds at 44100 Hz, the same length as the looping clip started in
    /// StartListen, so one GetData call copies the whole clip.
    /// </summary>
    private const int AUDIOBUFFER = 88200;
    private SonicSerial m_SonicSerial;
    private AudioClip m_micAudioClip;
    private int m_micAudioPrevPos;
    private int m_micAudioCurrPos;

    [DllImport ("NoPlugin", EntryPoint="_StartListen")]
    private static extern void _StartListen();

    [DllImport ("NoPlugin", EntryPoint="_StopListen")]
    private static extern void _StopListen();

    // These debugging strings are ugly, dont show them anywhere
    // anyone could read, seriously, dont.
    private string m_sGetDebugInfo = string.Empty;



    public void InitDock()

    {
    }


    //begin receiving data from dock



    public void StartListen()

    {
        // An existing SonicSerial in the scene is reused; only one added here gets Init called.
        m_SonicSerial = (SonicSerial)FindObjectOfType(typeof(SonicSerial));
        if (m_SonicSerial == null)
        {
            m_SonicSerial = (SonicSerial)gameObject.AddComponent("SonicSerial");
            m_SonicSerial.Init();
        }

        m_SonicSerial.StartRecording();       

        // The clip loops, so the recording position wraps back to 0 every two seconds; Update
        // handles that wrap.
        m_micAudioClip = Microphone.Start(null,true,2,44100);
        audio.clip = m_micAudioClip;
        // The clip plays muted so it keeps running without echoing the microphone through the
        // speakers.
        audio.mute = true;
        audio.Play();


    }



    //stop



    public void StopListen()

    {
        Microphone.End(null);
        m_SonicSerial.StopRecording();

        // Positions are reset so the next StartListen reads from the start of the new clip.
        m_micAudioPrevPos=0;
        m_micAudioCurrPos=0;

        audio.mute = false;
        audio.Stop();
    }



    //destroy this interface. After you are done with the task you specified, use this



    public void Remove()

    {
        Destroy(gameObject);
    }



    //get result



    //in case of success, this function will return either token = xxxxxxxx or player = 1
    //if not received or the data received until now is not yielding anything, this will return an empty string.



    public string GetDockResult()

    {
        string retStr = string.Empty;
        retStr = m_SonicSerial.GetData();

        return retStr;
    }
    void Update()
    {
        if (Microphone.IsRecording(null))
        {
            m_sGetDebugInfo = "rec";
        }
        else
        {
            m_sGetDebugInfo = "not rec";
        }

        // Each frame copies the whole clip, then forwards only the samples written since the last
        // frame.
        m_micAudioCurrPos = Microphone.GetPosition(null);

        m_sGetDebugInfo += "," + m_micAudioCurrPos;
        float[] sampleBuffer = new float[AUDIOBUFFER];

        // Before StartListen there is no clip, so nothing is read.
        if (m_micAudioClip == null)
            return;

        m_micAudioClip.GetData(sampleBuffer, 0);

        if (m_micAudioCurrPos == m_micAudioPrevPos)
        {
            //no new audio data to be transferred, so do nothing
        }
        else if (m_micAudioCurrPos > m_micAudioPrevPos)
        {
            m_SonicSerial.onSampleData3(sampleBuffer, m_micAudioPrevPos, m_micAudioCurrPos - m_micAudioPrevPos);

            m_micAudioPrevPos = m_micAudioCurrPos;
        }
        else
        {
            // The position wrapped. For example, with prev 88000 and curr 300, this sends 200
            // samples from 88000, then 300 from 0.
            m_SonicSerial.onSampleData3(sampleBuffer, m_micAudioPrevPos, AUDIOBUFFER - m_micAudioPrevPos);
            m_SonicSerial.onSampleData3(sampleBuffer, 0, m_micAudioCurrPos);

            m_micAudioPrevPos = m_micAudioCurrPos;
        }

        m_sGetDebugInfo += ",end";
    }

    public string GetDebugInfo()
    {
        return m_sGetDebugInfo;
    }

    public void ClearDebugInfo()
    {
        m_sGetDebugInfo = string.Empty;
    }
}
