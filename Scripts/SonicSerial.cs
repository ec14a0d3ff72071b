/*
 * Detects six tones, by default between about 19 and 20.3 kHz, in blocks of audio samples and
 * decodes their sequence into 27-bit messages. Init must be called before samples arrive, since it
 * builds the Hamming window and Goertzel coefficients. onSampleData3 can pass each sample through
 * a sixth-order recursive filter, then feeds it to two half-offset Goertzel windows and sets one
 * flag per tone whenever a window completes. A state machine turns the flags into bits, checks
 * three parity bits and appends each valid message as a hex string that GetData hands out and
 * clears.
 */
using UnityEngine;
using System;

public class SonicSerial : MonoBehaviour
{
	/// <summary>
	/// Goertzel power of each tone from the most recently completed window.
	/// </summary>
	public double		m_f0;
	public double		m_f1;
	public double		m_f2;
	public double		m_f3;
	public double		m_f4;
	public double		m_f5;
	/// <summary>
	/// True when the matching tone's power beat the threshold in the last completed window.
	/// </summary>
	public bool			m_freq0;
	public bool			m_freq1;
	public bool			m_freq2;
	public bool			m_freq3;
	public bool			m_freq4;
	public bool			m_freq5;
	
	private double		TARGETFREQ_0 = 19002.4;
	private double		TARGETFREQ_1 = 19277.1;
	private double		TARGETFREQ_2 = 19512.2;
	private double		TARGETFREQ_3 = 19753.1;
	private double		TARGETFREQ_4 = 20000.0;
	private double		TARGETFREQ_5 = 20253.2;
	
	/// <summary>
	/// Applied squared to the mean windowed power; see SetThreshold.
	/// </summary>
	private double		THRESHOLD = 250.0;
	
	private int			SAMPLE_RATE = 44100;
	/// <summary>
	/// At 44100 samples per second, 1102 samples is about 25 ms per window.
	/// </summary>
	private int			WINDOW_LEN = 1102;
	
	private double		m_threshold;
	private double		m_thresholdSqr;
	
	/// <summary>
	/// Filled by Init; onSampleData3 indexes it with both window positions, so it must exist before
	/// any samples are fed.
	/// </summary>
	private double[]	m_hamming;
	
	/// <summary>
	/// One 2·cos(2πf/rate) factor per tone, shared by both window sets.
	/// </summary>
	private double		m_coeff0;
	private double		m_coeff1;
	private double		m_coeff2;
	private double		m_coeff3;
	private double		m_coeff4;
	private double		m_coeff5;
	
	/// <summary>
	/// xv0..xv6 hold the last seven scaled inputs and yv0..yv6 the last seven outputs; yv6 is the
	/// value analysed, with or without filtering.
	/// </summary>
	private bool		m_highpass;
	private double		xv0;
	private double		yv0;
	private double		xv1;
	private double		yv1;
	private double		xv2;
	private double		yv2;
	private double		xv3;
	private double		yv3;
	private double		xv4;
	private double		yv4;
	private double		xv5;
	private double		yv5;
	private double		xv6;
	private double		yv6;
	
	// double buffer
	private int			m_windowPosA;
	/// <summary>
	/// Sum of squared windowed samples for window A; each pair u, v, w, x, y, z holds the two
	/// Goertzel states for tones 0 to 5.
	/// </summary>
	private double		m_avgpowerA;
	private double		m_u0a;
	private double		m_u1a;
	private double		m_v0a;
	private double		m_v1a;
	private double		m_w0a;
	private double		m_w1a;
	private double		m_x0a;
	private double		m_x1a;
	private double		m_y0a;
	private double		m_y1a;
	private double		m_z0a;
	private double		m_z1a;
	private int			m_windowPosB;
	private double		m_avgpowerB;
	private double		m_u0b;
	private double		m_u1b;
	private double		m_v0b;
	private double		m_v1b;
	private double		m_w0b;
	private double		m_w1b;
	private double		m_x0b;
	private double		m_x1b;
	private double		m_y0b;
	private double		m_y1b;
	private double		m_z0b;
	private double		m_z1b;
	
	/// <summary>
	/// -1 ignores windows until a silent one; 0, 1 and 2 name which tone pair is expected next.
	/// </summary>
	private int			m_serialState;
	private int			m_serialByte;
	/// <summary>
	/// Bits shifted into m_serialByte so far, oldest bit highest.
	/// </summary>
	private int			m_serialCount;
	/// <summary>
	/// Decoded messages waiting for GetData; null when none.
	/// </summary>
	private string		m_serialOut;
	
	// Use this for initialization
	void Start()
	{
	}
	
	/// <summary>
	/// Sets up detection from the current threshold and frequencies and clears all filter, window
	/// and decoder state.
	/// </summary>
	public void Init()
	{
		m_highpass = false;
		m_threshold = THRESHOLD;
		m_thresholdSqr = m_threshold * m_threshold;
				
		calcCoeffs();
		
		m_hamming	= new double[WINDOW_LEN];
		// Hamming weights, 0.08 at both ends rising to nearly 1.0 in the middle.
		for( int i = 0; i < WINDOW_LEN; i++ )
			m_hamming[i]	= 0.54 - 0.46 * Math.Cos(2.0 * Math.PI * (double)(i) / (double)(WINDOW_LEN - 1));
		
		ResetA();
		ResetB();
		// Starting A at 551 staggers it half a window ahead of B, so the two windows complete
		// alternately every 551 samples (about 12.5 ms); A's first result covers only its last 551
		// positions.
		m_windowPosA	= WINDOW_LEN / 2;
		ResetSerial();
		
		m_freq0 = false;
		m_freq1 = false;
		m_freq2 = false;
		m_freq3 = false;
		m_freq4 = false;
		m_freq5 = false;
		
		xv0 = xv1 = xv2 = xv3 = xv4 = xv5 = xv6 = 0.0;
		yv0 = yv1 = yv2 = yv3 = yv4 = yv5 = yv6 = 0.0;
		
		m_serialOut		= null;
	}
		
	// Update is called once per frame
	void Update()
	{
	}
	
	/// <summary>
	/// Example: 20000 Hz at 44100 gives 2·cos(2.8495) ≈ -1.915.
	/// </summary>
	public void calcCoeffs()
	{
		// calculate some coefficients for the tone detection that don't change	
		m_coeff0 = 2.0*Math.Cos(2.0*Math.PI*TARGETFREQ_0/SAMPLE_RATE);
		m_coeff1 = 2.0*Math.Cos(2.0*Math.PI*TARGETFREQ_1/SAMPLE_RATE);
		m_coeff2 = 2.0*Math.Cos(2.0*Math.PI*TARGETFREQ_2/SAMPLE_RATE);
		m_coeff3 = 2.0*Math.Cos(2.0*Math.PI*TARGETFREQ_3/SAMPLE_RATE);
		m_coeff4 = 2.0*Math.Cos(2.0*Math.PI*TARGETFREQ_4/SAMPLE_RATE);
		m_coeff5 = 2.0*Math.Cos(2.0*Math.PI*TARGETFREQ_5/SAMPLE_RATE);
	}
	
	/// <summary>
	/// Places the six tones 250 Hz apart, ending at freq; e.g. 20253.2 gives 19003.2, 19253.2, ...
	/// 20253.2. The coefficients are recomputed straight away.
	/// </summary>
	public void SetFrequencies(double freq)
	{
		TARGETFREQ_5 = freq;
		TARGETFREQ_4 = freq - 250.0;		
		TARGETFREQ_3 = freq - 500.0;
		TARGETFREQ_2 = freq - 750.0;
		TARGETFREQ_1 = freq - 1000.0;
		TARGETFREQ_0 = freq - 1250.0;
		calcCoeffs();
	}

	/// <summary>
	/// Clears both histories so samples filtered under the old setting do not feed the new one.
	/// </summary>
	public void SetHighpass(bool enable)
	{
		xv0 = xv1 = xv2 = xv3 = xv4 = xv5 = xv6 = 0.0;
		yv0 = yv1 = yv2 = yv3 = yv4 = yv5 = yv6 = 0.0;
		m_highpass		= enable;
	}
	
	public bool GetHighpass()
	{
		return m_highpass;
	}
	
	/// <summary>
	/// A tone counts when its power exceeds value² times the window's mean power, e.g. 250 gives a
	/// factor of 62500.
	/// </summary>
	public void SetThreshold(double dvalue)
	{
		m_threshold		= dvalue;
		m_thresholdSqr	= m_threshold * m_threshold;
	}
	
	public double GetThreshold()
	{
		return m_threshold;
	}
	
	public void ResetA()
	{
		m_windowPosA	= 0;
		m_avgpowerA		= 0.0;
		m_u0a			= m_u1a = 0.0;
		m_v0a			= m_v1a = 0.0;
		m_w0a			= m_w1a = 0.0;
		m_x0a			= m_x1a = 0.0;
		m_y0a			= m_y1a = 0.0;
		m_z0a			= m_z1a = 0.0;
	}
	
	public void ResetB()
	{
		m_windowPosB	= 0;
		m_avgpowerB		= 0.0;
		m_u0b			= m_u1b = 0.0;
		m_v0b			= m_v1b = 0.0;
		m_w0b			= m_w1b = 0.0;
		m_x0b			= m_x1b = 0.0;
		m_y0b			= m_y1b = 0.0;
		m_z0b			= m_z1b = 0.0;
	}
	
	/// <summary>
	/// State -1 makes the decoder wait for a window with no tones before accepting bits, so each
	/// message must be preceded by silence.
	/// </summary>
	public void ResetSerial()
	{
		m_serialState	= -1;
		m_serialByte	= 0;
		m_serialCount	= 0;
	}
	
	/// <summary>
	/// Hands out everything decoded since the last call, possibly several bracketed messages joined
	/// together, and clears the buffer.
	/// </summary>
	public string GetData()
	{
		if (m_serialOut == null) return null;
		string data = m_serialOut;
		m_serialOut = null;
		return data;
	}

	/// <summary>
	/// Like StopRecording, but also clears the filter history; pending output in m_serialOut is
	/// kept by both.
	/// </summary>
	public void StartRecording()
	{
		ResetA();
		ResetB();
		
		// fast training
		m_windowPosA	= WINDOW_LEN / 2;
		
		m_freq0 = false;
		m_freq1 = false;
		m_freq2 = false;
		m_freq3 = false;
		m_freq4 = false;
		m_freq5 = false;
		
		xv0 = xv1 = xv2 = xv3 = xv4 = xv5 = xv6 = 0.0;
		yv0 = yv1 = yv2 = yv3 = yv4 = yv5 = yv6 = 0.0;
		
		ResetSerial();
	}
	
	public void StopRecording()
	{
		ResetA();
		ResetB();
		m_windowPosA	= WINDOW_LEN / 2;
		
		m_freq0 = false;
		m_freq1 = false;
		m_freq2 = false;
		m_freq3 = false;
		m_freq4 = false;
		m_freq5 = false;
		
		ResetSerial();
	}
	
	/// <summary>
	/// Processes samples[startIndex .. startIndex+length-1]. Each sample updates both windows; only
	/// when one of them completes does the code below reach the tone flags and the decoder.
	/// </summary>
	public void onSampleData3(float[] samples, int startIndex, int length)
	{
		uint end = (uint)(length + startIndex);
		for( int i = startIndex; i < end; i++ )
		{
			// Shifts the seven-step histories, scales the new input by a fixed gain and applies
			// the recurrence; the input taps 1, -6, 15, -20, 15, -6, 1 are a sixth-order
			// difference.
			if( m_highpass )
			{
				xv0 = xv1;
				xv1 = xv2;
				xv2 = xv3;
				xv3 = xv4;
				xv4 = xv5;
				xv5 = xv6;
				yv0 = yv1;
				yv1 = yv2;
				yv2 = yv3;
				yv3 = yv4;
				yv4 = yv5;
				yv5 = yv6;
				xv6 = (double)samples[i] / 599.4598837;
				yv6 = xv0 + xv6 - 6.0 * (xv1 + xv5) + 15.0 * (xv2 + xv4) - 20.0 * xv3
					+ (-0.0311511333 * yv0) + (-0.2900643727 * yv1) + (-1.1676663366 * yv2) + (-2.6178638042 * yv3) + (-3.5022104083 * yv4) + (-2.6863369274 * yv5);
			}
			else
			{
				yv6 = (double)samples[i];
			}
			
			// The same sample is weighted by its position in each window, which is what makes the
			// two windows overlap.
			double xA = (double)yv6 * m_hamming[m_windowPosA];
			double xB = (double)yv6 * m_hamming[m_windowPosB];
			
			m_avgpowerA += xA * xA;
			m_avgpowerB += xB * xB;
			
			double k;
			// Goertzel step for each tone: s = coeff·s1 − s2 + x, keeping the last two values.
			k = m_coeff0 * m_u1a - m_u0a + xA;
			m_u0a = m_u1a;
			m_u1a = k;
			k = m_coeff1 * m_v1a - m_v0a + xA;
			m_v0a = m_v1a;
			m_v1a = k;
			k = m_coeff2 * m_w1a - m_w0a + xA;
			m_w0a = m_w1a;
			m_w1a = k;
			k = m_coeff3 * m_x1a - m_x0a + xA;
			m_x0a = m_x1a;
			m_x1a = k;
			k = m_coeff4 * m_y1a - m_y0a + xA;
			m_y0a = m_y1a;
			m_y1a = k;
			k = m_coeff5 * m_z1a - m_z0a + xA;
			m_z0a = m_z1a;
			m_z1a = k;
			
			k = m_coeff0 * m_u1b - m_u0b + xB;
			m_u0b = m_u1b;
			m_u1b = k;
			k = m_coeff1 * m_v1b - m_v0b + xB;
			m_v0b = m_v1b;
			m_v1b = k;
			k = m_coeff2 * m_w1b - m_w0b + xB;
			m_w0b = m_w1b;
			m_w1b = k;
			k = m_coeff3 * m_x1b - m_x0b + xB;
			m_x0b = m_x1b;
			m_x1b = k;
			k = m_coeff4 * m_y1b - m_y0b + xB;
			m_y0b = m_y1b;
			m_y1b = k;
			k = m_coeff5 * m_z1b - m_z0b + xB;
			m_z0b = m_z1b;
			m_z1b = k;
			
			m_windowPosA++;
			m_windowPosB++;
			
			// The stagger means A and B never complete on the same sample; when A completes, B is
			// only halfway.
			if( m_windowPosA == WINDOW_LEN )
			{
				// Turns the energy sum into mean power times threshold², e.g. mean 0.001 with
				// threshold 250 gives a limit of 62.5.
				m_avgpowerA = m_thresholdSqr * m_avgpowerA / (double)(WINDOW_LEN);
				// Goertzel power s1² + s2² − coeff·s1·s2, compared against the limit; resetting
				// afterwards starts A's next full window.
				m_f0 = k = m_u0a * m_u0a + m_u1a * m_u1a - m_coeff0 * m_u0a * m_u1a;		m_freq0 = (k > m_avgpowerA) ? true : false;
				m_f1 = k = m_v0a * m_v0a + m_v1a * m_v1a - m_coeff1 * m_v0a * m_v1a;		m_freq1 = (k > m_avgpowerA) ? true : false;
				m_f2 = k = m_w0a * m_w0a + m_w1a * m_w1a - m_coeff2 * m_w0a * m_w1a;		m_freq2 = (k > m_avgpowerA) ? true : false;
				m_f3 = k = m_x0a * m_x0a + m_x1a * m_x1a - m_coeff3 * m_x0a * m_x1a;		m_freq3 = (k > m_avgpowerA) ? true : false;
				m_f4 = k = m_y0a * m_y0a + m_y1a * m_y1a - m_coeff4 * m_y0a * m_y1a;		m_freq4 = (k > m_avgpowerA) ? true : false;
				m_f5 = k = m_z0a * m_z0a + m_z1a * m_z1a - m_coeff5 * m_z0a * m_z1a;		m_freq5 = (k > m_avgpowerA) ? true : false;
				ResetA();
			}
			else
			if( m_windowPosB == WINDOW_LEN )
			{
				// Same evaluation for window B, which alternates with A.
				m_avgpowerB = m_thresholdSqr * m_avgpowerB / (double)(WINDOW_LEN);
				m_f0 = k = m_u0b * m_u0b + m_u1b * m_u1b - m_coeff0 * m_u0b * m_u1b;		m_freq0 = (k > m_avgpowerB) ? true : false;
				m_f1 = k = m_v0b * m_v0b + m_v1b * m_v1b - m_coeff1 * m_v0b * m_v1b;		m_freq1 = (k > m_avgpowerB) ? true : false;
				m_f2 = k = m_w0b * m_w0b + m_w1b * m_w1b - m_coeff2 * m_w0b * m_w1b;		m_freq2 = (k > m_avgpowerB) ? true : false;
				m_f3 = k = m_x0b * m_x0b + m_x1b * m_x1b - m_coeff3 * m_x0b * m_x1b;		m_freq3 = (k > m_avgpowerB) ? true : false;
				m_f4 = k = m_y0b * m_y0b + m_y1b * m_y1b - m_coeff4 * m_y0b * m_y1b;		m_freq4 = (k > m_avgpowerB) ? true : false;
				m_f5 = k = m_z0b * m_z0b + m_z1b * m_z1b - m_coeff5 * m_z0b * m_z1b;		m_freq5 = (k > m_avgpowerB) ? true : false;
				ResetB();
			}
			else
				continue;
			
			// A window without any tone ends any partial message and arms the decoder at state 0.
			if( !m_freq0 && !m_freq1 && !m_freq2 && !m_freq3 && !m_freq4 && !m_freq5 )
			{
				ResetSerial();
				m_serialState = 0;
				continue;
			}
			
			// Tones come in pairs 0/1, 2/3 and 4/5, used in that rotating order, and each pair
			// carries one bit: the lower tone gives 1, the upper gives 0. Both tones of a pair at
			// once is invalid and resets. Windows still showing only the pair just read are
			// skipped, so one tone spanning several windows adds one bit.
			switch( m_serialState )
			{
				// Ignores every window that has tones until a silent one rearms the decoder.
				case -1:
					continue;
				case 0:	// wait for 01
					if( m_freq0 && m_freq1 )
					{
						ResetSerial();
						continue;
					}
					if( m_freq0 || m_freq1 )
					{
						m_serialCount++;
						m_serialByte = (m_serialByte << 1) | (m_freq0 ? 1 : 0);
						m_serialState = 1;
					}
					else
						continue;
					// The next pair may already be audible in the same window, so up to two bits
					// can be taken at once.
					if( m_freq2 && m_freq3 )
					{
						ResetSerial();
						continue;
					}
					if( m_freq2 || m_freq3 )
					{
						m_serialCount++;
						m_serialByte = (m_serialByte << 1) | (m_freq2 ? 1 : 0);
						m_serialState = 2;
					}
					break;
				case 1:	// expecting 23
					if( m_freq2 && m_freq3 )
					{
						ResetSerial();
						continue;
					}
					if( m_freq2 || m_freq3 )
					{
						m_serialCount++;
						m_serialByte = (m_serialByte << 1) | (m_freq2 ? 1 : 0);
                        m_serialState = 2;
					}
					else
						continue;
					if( m_freq4 && m_freq5 )
					{
						ResetSerial();
						continue;
					}
					if( m_freq4 || m_freq5 )
					{
						m_serialCount++;
						m_serialByte = (m_serialByte << 1) | (m_freq4 ? 1 : 0);
						m_serialState = 0;
					}
					break;
				case 2:	// expecting 45
					if( m_freq4 && m_freq5 )
					{
						ResetSerial();
						continue;
					}
					if( m_freq4 || m_freq5 )
					{
						m_serialCount++;
						m_serialByte = (m_serialByte << 1) | (m_freq4 ? 1 : 0);
						m_serialState = 0;
					}
					else
						continue;
					if( m_freq0 && m_freq1 )
					{
						ResetSerial();
						continue;
					}
					if( m_freq0 || m_freq1 )
					{
						m_serialCount++;
						m_serialByte = (m_serialByte << 1) | (m_freq0 ? 1 : 0);
						m_serialState = 1;
					}
					break;
			}
			
			// A window can add two bits, so the count can skip from 26 to 28; anything past 27 is
			// discarded.
			if( m_serialCount < 27 )
				continue;
			
			if( m_serialCount > 27 )
			{
				ResetSerial();
				continue;
			}
			
			// 27 bit message decode with parity check
			int p = (int)(((m_serialByte & 0x01FE) >> 8) + ((m_serialByte & 0x01FE) >> 7) + ((m_serialByte & 0x01FE) >> 6) + ((m_serialByte & 0x01FE) >> 5) + ((m_serialByte & 0x01FE) >> 4) + ((m_serialByte & 0x01FE) >> 3) + ((m_serialByte & 0x01FE) >> 2) + ((m_serialByte & 0x01FE) >> 1));
			if( ( m_serialByte & 0x01 ) != ( p & 0x01 ) )
			{
				ResetSerial();
				continue;
			}
			// Same check for bits 10–17 against bit 9.
			p = (int)(((m_serialByte & 0x3FE00) >> 17) + ((m_serialByte & 0x3FE00) >> 16) + ((m_serialByte & 0x3FE00) >> 15) + ((m_serialByte & 0x3FE00) >> 14) + ((m_serialByte & 0x3FE00) >> 13) + ((m_serialByte & 0x3FE00) >> 12) + ((m_serialByte & 0x3FE00) >> 11) + ((m_serialByte & 0x3FE00) >> 10));
			if( ( (m_serialByte & 0x200) >> 9 ) != ( p & 0x01 ) )
			{
				ResetSerial();
				continue;
			}
			// Same check for bits 19–26 against bit 18.
			p = (int)(((m_serialByte & 0x7FC0000) >> 26) + ((m_serialByte & 0x7FC0000) >> 25) + ((m_serialByte & 0x7FC0000) >> 24) + ((m_serialByte & 0x7FC0000) >> 23) + ((m_serialByte & 0x7FC0000) >> 22) + ((m_serialByte & 0x7FC0000) >> 21) + ((m_serialByte & 0x7FC0000) >> 20) + ((m_serialByte & 0x7FC0000) >> 19));
			if( ( (m_serialByte & 0x40000) >> 18 ) != ( p & 0x01 ) )
			{
				ResetSerial();
				continue;
			}
			
			// The fields skip the three parity bits: ctl is bits 23–26, tx bits 19–22, data bits
			// 10–17 and invdata bits 1–8.
			int ctl = (m_serialByte >> 23) & 0x0F;
			int tx = (m_serialByte >> 19) & 0x0F;
			int data = (m_serialByte >> 10) & 0xFF;
			int invdata = (m_serialByte >> 1) & 0xFF;
			
			// Appends six hex digits in the order tx, ctl, data, invdata, e.g. tx 0xA, ctl 0x3,
			// data 0x5C, invdata 0xA3 give "[A35CA3]".
			if( m_serialOut != null )
				m_serialOut = m_serialOut + "[" + tx.ToString("X") + ctl.ToString("X") + data.ToString("X2") + invdata.ToString("X2") + "]";
			else
				m_serialOut = "[" + tx.ToString("X") + ctl.ToString("X") + data.ToString("X2") + invdata.ToString("X2") + "]";
			// Back to state -1, so the next message needs a silent window first.
			ResetSerial();
			continue;
		}
	}
}
