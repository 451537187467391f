/*
 * Test screen for UdpHelper. On Start it connects and, once connected, starts receiving; every
 * received byte array is decoded into the texture shown by the RawImage. Buttons forward camera
 * A/B commands and stop receiving, and failures reported by UdpHelper are logged through OnError.
 */
using Fenvilor.Udp;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class UdpTestController : MonoBehaviour
{
    [SerializeField]
    private RawImage image;
    private Texture2D texture;
    private UdpClient sender;

    private void Awake()
    {
        // A 1×1 placeholder; LoadImage resizes it to each received image.
        texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
        image.texture = texture;
    }

    private void Start()
    {
        UdpHelper.Instance.Connect(() =>
        {
            OnClickStart();
        }, OnError);
    }
    private void SendCameraTransferStart()
    {
        // Binds local port 13398. A new thread then sends the two-byte transfer-start command once
        // and closes the client.
        sender = new UdpClient(13398);
        Thread senderThread = new Thread(() =>
        {
            // The target host comes from the FENVILOR_TRAIN_HOST environment variable, with a
            // built-in default when it is unset. The port is UdpHelper.DefaultPort.
            var endPoint = new IPEndPoint(IPAddress.Parse(Environment.GetEnvironmentVariable("FENVILOR_TRAIN_HOST") ?? "192.168.123.1"), UdpHelper.DefaultPort);
            //transfer start
            byte[] sstart = new byte[] { 0x42, UdpHelper.CmdTransferStart };
            try
            {
                for (int i = 0; i < 1; i++)
                {
                    sender.Send(sstart, sstart.Length, endPoint);
                }
                sender.Close();
                sender = null;
            }
            catch (Exception ex)
            {
                // A failed send is only logged, and in that case the client is not closed.
                Debug.LogError(ex.Message);
            }
        });
        senderThread.Start();
    }

    public void OnClickCameraA()
    {
        UdpHelper.Instance.SendCmdCameraA();
    }

    public void OnClickCameraB()
    {
        UdpHelper.Instance.SendCmdCameraB();
    }

    public void OnClickStart()
    {
        UdpHelper.Instance.StartRecieve(OnRecieve, OnError);
    }

    public void OnClickStop()
    {
        // The completion callback is empty; errors still go to OnError.
        UdpHelper.Instance.StopRecieve(() =>
        {

        }, OnError);
    }

    private void OnRecieve(byte[] bytes)
    {
        texture.LoadImage(bytes);
        texture.Apply();
    }

    private void OnError(Exception ex)
    {
        Debug.LogError(ex.Message);
    }
}
