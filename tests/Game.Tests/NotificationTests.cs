/*
 * Queues two notifications and steps frames to check that the UI text shows them one at a time, in
 * order, and is disabled once the queue is empty.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class NotificationTests
    {
        [Fact]
        public void A_notification_shows_its_text_then_hides_and_the_next_follows()
        {
            Play.Start();
            NotificationSystem notifications = NotificationSystem.Instance;
            Text text = Scene.Get<Text>(notifications, "_notificationText");

            notifications.NewNotification("Game saved.", 1f);
            notifications.NewNotification("Not enough room in inventory.", 1f);
            Engine.Step(1);
            Assert.True(text.enabled);
            Assert.Equal("Game saved.", text.text);

            // Each one stays for its time plus the show and hide tweens (0.3 s each).
            Engine.Run(1.7f);
            // One second shown plus 0.3 s in and 0.3 s out is 1.6 s, so 1.7 s is past the first
            // notification and into the second.
            Assert.Equal("Not enough room in inventory.", text.text);
            // The one on screen is still queued, so the list holds it alone.
            Assert.Single(notifications.Notifications);

            Engine.Run(1.7f);
            Assert.Empty(notifications.Notifications);
            Assert.False(text.enabled);
        }
    }
}
