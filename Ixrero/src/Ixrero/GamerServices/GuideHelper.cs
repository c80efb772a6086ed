/*
 * Puts each request for a Guide message box in a first-in, first-out queue instead of showing it
 * at once. Each Update call passes at most one queued request on to Guide.BeginShowMessageBox, and
 * only while Guide.IsVisible is false. The lock on the queue lets requests be added on any thread
 * while Update empties it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Ixrero.GamerServices
{
    // queues message boxes, and shows the next one once the guide is not visible
    // (IxreroGame calls Update every frame)
    public static class GuideHelper
    {
        /// <summary>
        /// The arguments of one BeginShowMessageBox call, kept until the box can be shown.
        /// </summary>
        private class MessageBox
        {
            public PlayerIndex Player;
            public string Title;
            public string Text;
            public IEnumerable<string> Buttons;
            public int FocusButton;
            public MessageBoxIcon Icon;
            public AsyncCallback Callback;
            public object State;
        }

        private static Queue<MessageBox> m_messageBoxes = new Queue<MessageBox>();

        public static void BeginShowMessageBox( PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state )
        {
            lock( m_messageBoxes )
            {
                m_messageBoxes.Enqueue( new MessageBox { Player = player, Title = title, Text = text, Buttons = buttons, FocusButton = focusButton, Icon = icon, Callback = callback, State = state } );
            }
        }

        public static void Update( GameTime gameTime )
        {
            lock( m_messageBoxes )
            {
                // Only one box is taken per call, so several requests made together are shown one
                // after another on later frames, each once the Guide is hidden again.
                if( m_messageBoxes.Count > 0 && !Guide.IsVisible )
                {
                    MessageBox box = m_messageBoxes.Dequeue();
                    // The callback and state go to the Guide unchanged, so the caller ends the box
                    // just as it would after calling the Guide itself.
                    Guide.BeginShowMessageBox( box.Player, box.Title, box.Text, box.Buttons, box.FocusButton, box.Icon, box.Callback, box.State );
                }
            }
        }
    }
}
