/*
 * Tests ToolChainService and its tool chain controllers: adding tool blocks, saving and loading
 * them with their image sources and nested tools, running them on database images, running
 * continuously, and replaying a filmstrip frame into a tool block. The image sources come from a
 * provider that opens CDB databases in an ImageDbService, so each input image is a 2 by 2 image
 * whose fill byte identifies its frame. The service, the databases and the temp folder are
 * disposed in that order after each test.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cognex.Filmstrip;
using Cognex.Vision;
using Cognex.Vision.Framework;
using QuickBuild.Prototyping.Controller;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.Controller.ImageSource;
using QuickBuild.Prototyping.Controller.ToolChain;
using QuickBuild.Prototyping.ViewModels;
using QuickBuild.Prototyping.ViewModels.Filmstrip;
using Xunit;

namespace QuickBuild.Tests.ToolChains
{
    public class ToolChainTests : IDisposable
    {
        private readonly TempFolder _folder = new TempFolder();
        private readonly ImageDbService _databases = new ImageDbService(new ImageDbFactory());
        private readonly TestImageSourceProvider _sources;
        private readonly ToolChainService _service;

        /// <summary>
        /// The provider wraps the same ImageDbService that Dispose later disposes, and the service
        /// reads its sources from that provider.
        /// </summary>
        public ToolChainTests()
        {
            _sources = new TestImageSourceProvider(_databases);
            _service = new ToolChainService(_sources, new TestApplicationUI());
        }

        public void Dispose()
        {
            _service.Dispose();
            _databases.Dispose();
            _folder.Dispose();
        }

        /// <summary>
        /// The image databases as image sources, built without the icons the application shows.
        /// </summary>
        private class TestImageSourceProvider : IImageSourceProvider
        {
            private readonly IImageDbService _databases;
            /// <summary>
            /// Only Add writes to this list; callers see it through the read-only AvailableSources
            /// wrapper, which shows each addition.
            /// </summary>
            private readonly ObservableCollection<ImageSourceInfo> _sources = new ObservableCollection<ImageSourceInfo>();

            public TestImageSourceProvider(IImageDbService databases)
            {
                _databases = databases;
                AvailableSources = new ReadOnlyObservableCollection<ImageSourceInfo>(_sources);
            }

            public ReadOnlyObservableCollection<ImageSourceInfo> AvailableSources { get; }

            /// <summary>
            /// Opens the database and registers its stream 0 as a source. This relies on
            /// OpenDatabase adding the new controller at the end of Databases.
            /// </summary>
            public Guid Add(string cdbPath)
            {
                _databases.OpenDatabase(cdbPath);
                var database = _databases.Databases.Last();
                _sources.Add(new ImageSourceInfo { SourceId = database.Id, StreamId = 0, Source = database.Name, SourceType = ImageSourceType.ImageDatabase });
                return database.Id;
            }

            /// <summary>
            /// Each call gives a new accessor for the source's database and stream.
            /// </summary>
            public IImageSourceAccess CreateSourceView(ImageSourceInfo source) => new ImageDbSourceAccessor(_databases, source.SourceId, source.StreamId);

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Tool chains are found by name, so each test uses distinct names.
        /// </summary>
        private IToolChainController AddToolBlock(string name)
        {
            _service.Add(name, "ToolBlock");
            return _service.ToolChains.Single(c => c.Name == name);
        }

        /// <summary>
        /// Single throws unless exactly one input is named InputImage.
        /// </summary>
        private static object InputImage(IToolChainController controller) => controller.ToolChain.ToolBlock.Inputs.Single(p => p.Name == "InputImage").Value;

        [Fact]
        public void AddMakesAToolBlockWithAnImageInputAndRefusesOtherTypes()
        {
            var controller = AddToolBlock("Inspect");

            var input = Assert.Single(controller.ToolChain.Inputs);
            Assert.Equal(("InputImage", "Cognex::Vision::IImage"), (input.Name, input.Type));
            Assert.Equal("ToolBlock", controller.ToolChain.ToolChainType);
            // Only the ToolBlock type is accepted. A Script request throws and adds nothing, which
            // leaves the one chain.
            Assert.Throws<ArgumentException>(() => _service.Add("Script", "Script"));
            Assert.Single(_service.ToolChains);
        }

        [Fact]
        public async Task SaveAndLoadRestoreTheChainsWithTheirSourcesAndTools()
        {
            var sourceId = _sources.Add(_folder.Cdb("images.cdb", 1));
            var controller = AddToolBlock("Inspect");
            controller.SetImageSource("InputImage", sourceId);
            var nested = new ToolBlock("Measure");
            nested.Tools.Add(new ToolBlock("Inner"));
            controller.ToolChain.ToolBlock.Tools.Add(nested);
            // Setting a null source leaves Other with no source, and Load must keep it that way.
            AddToolBlock("Other").SetImageSource("InputImage", null);

            // Save writes ToolChains.json plus one .vpp file per chain, named after the chain.
            _service.Save(_folder.Path);
            Assert.True(File.Exists(_folder.File("ToolChains.json")));
            Assert.True(File.Exists(_folder.File("Inspect.vpp")));
            Assert.True(File.Exists(_folder.File("Other.vpp")));
            _service.New();
            Assert.Empty(_service.ToolChains);
            Assert.True(_service.CanLoad(_folder.Path));
            await _service.Load(_folder.Path);

            var loaded = _service.ToolChains.Single(c => c.Name == "Inspect");
            Assert.Equal(controller.Id, loaded.Id);
            Assert.Equal((true, sourceId), (loaded.TryGetSource("InputImage").Item1, loaded.TryGetSource("InputImage").Item2.SourceId));
            Assert.False(_service.ToolChains.Single(c => c.Name == "Other").TryGetSource("InputImage").Item1);
            var loadedNested = (ToolBlock)Assert.Single(loaded.ToolChain.ToolBlock.Tools);
            // The nested block keeps its name, its ID and its own inner tool. Its parent resolves
            // back to the loaded top block through the tools collection.
            Assert.Equal((nested.Name, nested.ID, "Inner"), (loadedNested.Name, loadedNested.ID, loadedNested.Tools.Single().Name));
            Assert.Same(loaded.ToolChain.ToolBlock, ((ToolTrackingCollection)loadedNested.Parent).Parent);
        }

        [Fact]
        public void RunNextGivesTheImageInputTheNextImageAndRerunKeepsIt()
        {
            var controller = AddToolBlock("Inspect");
            controller.SetImageSource("InputImage", _sources.Add(_folder.Cdb("images.cdb", 1, 2, 3)));

            // The accessor starts on frame 0, so the first RunNext moves to image 2. Rerun
            // restores that same image after the input is cleared, and two more steps give 3 and
            // then wrap to 1.
            controller.RunNext();
            Assert.Equal(2, TempFolder.Pixel(InputImage(controller)));
            controller.ToolChain.ToolBlock.Inputs.Single().Value = null;
            controller.Rerun();
            Assert.Equal(2, TempFolder.Pixel(InputImage(controller)));
            controller.RunNext();
            Assert.Equal(3, TempFolder.Pixel(InputImage(controller)));
            controller.RunNext();
            Assert.Equal(1, TempFolder.Pixel(InputImage(controller)));
        }

        [Fact]
        public async Task ContinuousRunRaisesItsEventsAndEndsOnStop()
        {
            var controller = AddToolBlock("Inspect");
            controller.SetImageSource("InputImage", _sources.Add(_folder.Cdb("images.cdb", 1, 2)));
            var started = 0;
            var stopped = new TaskCompletionSource();
            controller.ContinuousStarting += (_, _) => started++;
            controller.ContinuousStopped += (_, _) => stopped.TrySetResult();

            // StartContinuous returns while the runs go on, and CanRun stays false meanwhile. The
            // wait ends once a run has set the input, or after five seconds.
            controller.StartContinuous();
            Assert.True(controller.IsRunningContinuously);
            Assert.False(controller.CanRun);
            SpinWait.SpinUntil(() => InputImage(controller) != null, TimeSpan.FromSeconds(5));
            // By the time StopContinuous completes, ContinuousStopped has fired and continuous
            // running has ended.
            await controller.StopContinuous();

            Assert.Equal(1, started);
            Assert.True(stopped.Task.IsCompleted);
            Assert.False(controller.IsRunningContinuously);
            Assert.NotNull(InputImage(controller));
        }

        [Theory]
        [InlineData("InputImage", true)]
        [InlineData("OtherImage", false)]
        public void ToolReplayerPlaysAFrameIntoThePinOfTheSameName(string pinName, bool runs)
        {
            _sources.Add(_folder.Cdb("frames.cdb", 5, 6));
            var database = _databases.Databases.Single();
            var toolChain = new ToolBlockToolChain();
            var replayer = new ToolReplayer(toolChain.ToolBlock);
            var played = 0;
            replayer.FramePlayed += (_, _) => played++;
            // The pin name decides the match: a frame is played only into the tool block input of
            // the same name. InputImage therefore runs once, and OtherImage does not run at all.
            var input = new ToolBlockInputConfig(null, null) { Name = pinName };
            var source = new ToolPinFilmstripAcquisitionSource(input, database, 0);

            // Acquisition(1) selects the database's second frame, whose fill byte is 6.
            replayer.Play(new Cognex.Filmstrip.Frame.Model(new[] { new Burst.Model(source, new[] { new Acquisition(1) }) }));

            Assert.Equal(runs ? 1 : 0, played);
            Assert.Equal(runs ? (byte?)6 : null, toolChain.ToolBlock.Inputs.Single().Value is GreyImage image ? image.Pixels[0] : null);
        }
    }
}
