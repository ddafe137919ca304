// The older clients name netapi32's account calls NetworkAPI: they are the shared Valtedor core's
// NetUserService (008_UI/src/Valtedor/Native/Methods/NetUserService.cs, linked into these programs).
global using NetworkAPI = Valtedor.Native.Methods.NetUserService;
