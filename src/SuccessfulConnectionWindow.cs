/*
 * Window with a single event that fires when Accept is called; no button is wired to Accept in
 * this class.
 */
using System;
using UnityEngine;

namespace BackOfficeSDK
{
    internal class SuccessfulConnectionWindow : Window, ISuccessfulConnectionWindow
    {
        public event Action AcceptButtonClickEvent;

        public void Accept()
        {
            if(AcceptButtonClickEvent != null)
            {
                AcceptButtonClickEvent();
            }
        }
    }
}
