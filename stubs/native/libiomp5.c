/* Stand-in for the Intel OpenMP runtime (libiomp5.dylib), headless: kmp_get_library, which tells
 * the runtime's execution mode; no parallel regions run here, so it holds the default mode. */
enum { library_serial = 1, library_turnaround, library_throughput };

static int library_mode = library_throughput;

int kmp_get_library(void) {
    return library_mode;
}
