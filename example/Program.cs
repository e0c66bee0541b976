using UnityEngine;
Level level = Level.Build();
Input.SetAxis("Vertical", 1);
for (int i = 0; i < 10; i++) { level.Run(0.5f); System.Console.WriteLine($"{Time.time:F2} {level.player.transform.position} {level.player.transform.forward} F={level.anim.GetFloat("Forward"):F1} text='{level.screenText.text}' {string.Join(",", PlayerLoop.sounds)}"); PlayerLoop.sounds.Clear(); }
