/*
 * Checks the game's JSON library in two ways. One test parses a text and prints it back, then
 * reads typed values, missing fields and nulls, and sees a malformed text rejected. The other
 * serializes a Transform and a DateTime, passes them through text and reads them back into fresh
 * objects.
 */
using System;
using Prinelix.Serialization.Json;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class JsonTests
    {
        [Fact]
        public void Json_text_parses_and_prints_back()
        {
            // The text covers escaped quotes and a newline, an integer, a float, a bool, a null
            // and nested arrays and objects.
            string text = "{\"name\":\"Zone \\\"1\\\"\\n\",\"id\":3,\"rain\":0.25,\"on\":true,\"none\":null,\"objects\":[{\"prefab\":\"LOG\"},[]]}";
            JObject data = new JObject(text);

            // The printed text is identical to the input, so field order and number formatting are
            // kept.
            Assert.Equal(text, data.ToString());
            Assert.Equal("Zone \"1\"\n", data.GetField("name").GetValue<string>());
            Assert.Equal(3, data.GetField("id").GetValue<int>());
            Assert.Equal(0.25f, data.GetField("rain").GetValue<float>());
            Assert.Equal("LOG", data.GetField("objects").Children[0].GetField("prefab").GetValue<string>());
            Assert.Null(data.GetField("missing"));
            Assert.True(data.GetField("none").IsNull());
            // A null node converts to false, in the same way as a missing one.
            Assert.False(data.GetField("none"));
            Assert.Equal(1500.0, new JObject("1.5e3").GetValue<double>());
            // A trailing comma is rejected by throwing.
            Assert.Throws<JSerializerException>(() => new JObject("{\"a\":1,}"));
        }

        [Fact]
        public void Saved_values_come_back_through_their_serializers()
        {
            // Engine.Reset gives a clean engine before any GameObject is created.
            Engine.Reset();
            Transform saved = new GameObject("saved").transform;
            saved.localPosition = new Vector3(1.5f, -2f, 0.1f);
            saved.localRotation = Quaternion.Euler(10f, 20f, 30f);
            saved.localScale = new Vector3(2f, 2f, 2f);
            // The extra 4567 ticks go below one millisecond, so the check needs full tick
            // precision.
            DateTime slept = new DateTime(2031, 5, 6, 7, 8, 9, 123, DateTimeKind.Utc).AddTicks(4567);

            JObject data = new JObject();
            data.AddField("Transform", JSerializer.Serialize(saved));
            data.AddField("LastTimeSlept", slept.Serialize());
            // Reparsing the printed text makes the values pass through real JSON text.
            data = new JObject(data.ToString());

            Transform loaded = new GameObject("loaded").transform;
            JSerializer.DeserializeInto(data.GetField("Transform"), loaded);
            Assert.Equal(saved.localPosition, loaded.localPosition);
            // The rotation is compared by angle, because the loaded quaternion can differ by small
            // float errors.
            Assert.True(Quaternion.Angle(saved.localRotation, loaded.localRotation) < 0.01f);
            Assert.Equal(saved.localScale, loaded.localScale);
            Assert.Equal(slept, data.GetField("LastTimeSlept").Deserialize<DateTime>());
        }
    }
}
