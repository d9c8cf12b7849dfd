/*
 * Checks how trains read from announcement files are built and which sound files they queue. Each
 * case gets a train, moves its next stop where needed, and compares the sounds the Sample log
 * shows as added, or in the last case as played, with expected file names.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZusiOSBridge;

namespace ZusiOSBridge.Tests
{
    public class TrainTests
    {
        /// <summary>
        /// Returns the file names the log shows as added while PlaySound ran with these kinds.
        /// </summary>
        private static List<string> Play(Train train, bool cancel, params SoundKind[] sounds)
        {
            return Sample.Added(() => train.PlaySound(sounds.ToList(), cancel));
        }

        [Fact]
        public void PushPullHalvesShareTheSwitchStation()
        {
            Train first = Sample.Train("HzL", "88041");
            Train second = Sample.Train("HzL", "88054");

            // The first half ends where the second begins, so the first's last stop is its
            // terminus and the second starts there.
            Assert.Equal(new[] { "Altheim", "Bergfeld", "Kirchdorf", "Lindenau", "Mittelbach", "Neustadt (Tal)" }, first.Stops.Select(s => s.Station.LongName));
            Assert.Equal(new[] { "Neustadt (Tal)", "Oberwald" }, second.Stops.Select(s => s.Station.LongName));
            Assert.Same(first.Stops.Last(), first.Terminus);
            Assert.Equal("Neustadt (Tal)", second.Origin);
        }

        [Fact]
        public void TerminusOffTheRouteIsAnnouncedButNoStop()
        {
            Train train = Sample.Train("RB", "12303");

            // The terminus has no stop on the route, yet the destination sound still names it.
            Assert.Null(train.Terminus.Stop);
            Assert.False(train.IsLastStationTerminus);
            Assert.True(train.IsFirstStationOrigin);
            Assert.Equal(new[] { "train.ogg", "to.ogg", "ZS.ogg" }, Play(train, false, SoundKind.Destination));
        }

        [Fact]
        public void TrainWithoutMatchedStopsIsReadAndAnnouncesNoTerminus()
        {
            // A one-station track and a train with no origin or destination, written to the
            // temporary folder, give trains without matched stops.
            string zda = Path.Combine(Path.GetTempPath(), "Fernbahn.zda");
            File.WriteAllText(zda, @"<Announcements><Track><Station Name=""Fernstadt"">Fernstadt</Station>
  <Trains Timetable=""Timetables\Deutschland\Talbahn\Talbahn.fpn"">
    <Train Type=""RB"" Number=""12301"" Origin=""Altheim"" Destination=""Zielstadt"" /><Train Type=""RB"" Number=""99999"" />
  </Trains></Track></Announcements>");
            AnnouncementsFile file = new AnnouncementsFile(zda);
            file.Parse();

            Train offRoute = file.FindTrain("RB", "12301");
            Assert.False(offRoute.IsFirstStationOrigin);
            Assert.Equal("Zielstadt", offRoute.Terminus.Station.LongName);
            Train withoutTimetable = file.FindTrain("RB", "99999");
            Assert.False(withoutTimetable.IsLastStationTerminus);
            // Without a terminus, a destination request adds nothing.
            Assert.Empty(Play(withoutTimetable, false, SoundKind.Destination));
        }

        [Fact]
        public void DemandStopIsAnnouncedInPlaceOfTheExit()
        {
            Train train = Sample.Train("RB", "12301");
            // At a demand stop the demand-stop sound takes the exit side's place, short with
            // NextStop1 and full with NextStop3; a separate exit-side request still plays.
            train.SetNextStop(1);
            Assert.Equal(new[] { "nextstop.ogg", "KD.ogg", "demandstop_short.ogg" }, Play(train, false, SoundKind.NextStop1));

            train.SetNextStop(2);
            Assert.Equal(new[] { "nextstop.ogg", "KD.ogg", "demandstop.ogg" }, Play(train, false, SoundKind.NextStop3));
            Assert.Equal(new[] { "exit_left.ogg" }, Play(train, false, SoundKind.SideOfExitLeft));
        }

        [Fact]
        public void ExitSideIsChangedOrNotRepeated()
        {
            Train train = Sample.Train("RB", "12301");
            // The left exit named with stop 3 isn't repeated, a switch to the right adds the
            // changed sound once, and short exit sounds repeat.
            Assert.True(train.SetNextStop(3));
            Assert.False(train.SetNextStop(7));

            Assert.Equal(new[] { "nextstop.ogg", "LN.ogg", "exit_left.ogg" }, Play(train, false, SoundKind.NextStop3));
            Assert.Empty(Play(train, false, SoundKind.SideOfExitLeft));
            Assert.Equal(new[] { "exit_right_changed.ogg" }, Play(train, false, SoundKind.SideOfExitRight));
            Assert.Empty(Play(train, false, SoundKind.SideOfExitRight));
            Assert.Equal(new[] { "exit_right_short.ogg", "exit_right_short.ogg" }, Play(train, false, SoundKind.SideOfExitRightShort, SoundKind.SideOfExitRightShort));
        }

        [Fact]
        public void CancelGoesToTheGongAndDropsQueuedSounds()
        {
            Train train = Sample.Train("RB", "12301");
            // The greetings last 3 s; the cancel cuts them off while they play.
            Play(train, true, SoundKind.Greetings);
            // The mark is taken once the greetings are playing.
            Thread.Sleep(300);
            int mark = Sample.Mark();
            Play(train, false, SoundKind.Destination);
            train.SetNextStop(1);

            Stopwatch clock = Stopwatch.StartNew();
            // Cancel adds the gong with break_current, shown by "!", and drops the queued
            // destination, so it never plays; staying under 2.5 s shows the greetings were cut
            // off.
            Assert.Equal(new[] { "gong.ogg!", "nextstop.ogg", "BF.ogg" }, Play(train, true, SoundKind.Gong, SoundKind.NextStop2));
            List<string> played = Sample.PlayedUntil(mark, "BF.ogg");
            Assert.Equal(new[] { "gong.ogg", "nextstop.ogg", "BF.ogg" }, played);
            Assert.InRange(clock.ElapsedMilliseconds, 0, 2500);
        }
    }
}
