// Stand-in for the filter service (IOCP.exe, a Windows service; not the real one): serves the
// clients' named pipes from one shared in-memory state.
using System;
using System.IO;

namespace FilterServiceStandIn
{
    public class FilterService : IDisposable
    {
        public readonly ServiceState State;
        /// <summary>Between the fields of a child in the galbera_pipe child list: "::" for the 002 client (WeldaRel), "," for the 008 one (TelroTor).</summary>
        public string ChildSeparator;
        PipeServer galbera, valtedor, synotec, talvodor;
        public SynoTecPipe SynoTec { get; private set; }
        public TalvodorPipe Talvodor { get; private set; }

        public FilterService(string dataFile = null, string childSeparator = "::")
        {
            State = ServiceState.Load(dataFile ?? Path.Combine(AppContext.BaseDirectory, "service-data.json"));
            ChildSeparator = childSeparator;
        }

        public FilterService Start()
        {
            galbera = new PipeServer("galbera_pipe", new GalberaPipe(this).Serve);
            valtedor = new PipeServer("valtedor_pipe", new ValtedorPipe(State).Serve);
            SynoTec = new SynoTecPipe(State);
            synotec = new PipeServer("synotec_pipe", SynoTec.Serve);
            Talvodor = new TalvodorPipe(State);
            talvodor = new PipeServer("talvodor_pipe", Talvodor.Serve);
            return this;
        }

        public void Dispose()
        {
            galbera?.Dispose();
            valtedor?.Dispose();
            synotec?.Dispose();
            talvodor?.Dispose();
        }
    }
}
